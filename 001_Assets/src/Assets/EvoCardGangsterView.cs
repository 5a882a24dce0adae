/*
 * Shows a gangster card as a portrait icon over a background tinted with the card's color, loading
 * both textures through the shared texture storage in SetData and unloading them in ReleaseData.
 * Awake caches that storage from the GameManager singleton, so SetData must run after Awake.
 */
using UnityEngine;

public class EvoCardGangsterView : CardViewBase {
    
    public RGGridSprite imageIcon;
    public RGGridSprite imageBack;
    
    Texture2D _texPortrait;
    Texture2D _texBack;
    TextureStorage _textureStorage;
    CardGangster _card;
    
    void Awake() {
        _textureStorage = GameManager.instance.textureStorage;
    }
    
    public void SetData(CardGangster card) {
        _card = card;
        _textureStorage.LoadTexture(ref _texPortrait, imageIcon, _card.data.LoadIcon(), DataGangster.RECT_ICON);
        Texture2D tex = Resources.Load("Icons/Misc/CardBGIcon") as Texture2D;
        _textureStorage.LoadTexture(ref _texBack, imageBack, tex);
        imageBack.SetColor(_card.data.color.cardColor);
    }
    
    public override void ReleaseData() {
        _textureStorage.UnloadTexture(ref _texPortrait);
        _textureStorage.UnloadTexture(ref _texBack);
    }
    
    public void PlayAnimation() {
        animation.Stop();
        animation.Play();
        AudioManager.Play("SoundEvoEat");
    }
    
    /// <summary>
    /// Changes only the alpha of both sprites and keeps their current RGB, so the background tint
    /// set in SetData survives a fade.
    /// </summary>
    public void SetAlpha(float alpha) {
        Color color = imageBack.color;
        color.a = alpha;
        imageBack.SetColor(color);
        color = imageIcon.color;
        color.a = alpha;
        imageIcon.SetColor(color);
    }
}
