/*
 * Keeps one string in two SpriteText components so they change together; SetColor colours only the
 * main text.
 */
using UnityEngine;

public class TextFX : MonoBehaviour{
	public SpriteText text;
	public SpriteText textFX;
	public Vector3 offset = new Vector3(0.5f, -0.5f, 0.5f);
	public Color color = Color.black;
	
	public string Text{
		get{ 
			return text.Text;
		}
		set{
			SetText(value);
		}
	}
	
	public void SetText(string str){
		text.Text = str;
		textFX.Text = str;
	}
	
	public void SetColor(Color color){
		text.SetColor(color);
	}
}
