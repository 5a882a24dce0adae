/*
 * Lets a sprite's width and height change at runtime. Every width, height and size setter ends in
 * SetSize, which skips changes too small to matter and otherwise stores the new size and rebuilds
 * the mesh vertices through the base class's UpdateVertices. The inner-size setters first add the
 * texture size scaled by uiScale, so the caller gives only the stretchable middle.
 */
using UnityEngine;

// base class for user interface things that are supposed to have their width and height changed during gameplay
public class ExtendableSprite : PackableSprite {

    public enum STRETCHING_ORIENTATION {
        NONE,
        HORIZONTAL,
        VERTICAL,
        BOTH
    }

    protected const float _HALF = 0.5f;

    public STRETCHING_ORIENTATION stretching = STRETCHING_ORIENTATION.BOTH;

    public float bleedCompensationX = 0;
    public float bleedCompensationY = 0;

    /// <summary>
    /// True for BOTH or HORIZONTAL; ver below is the same test for VERTICAL.
    /// </summary>
    public bool hor { get { return stretching == STRETCHING_ORIENTATION.BOTH || stretching == STRETCHING_ORIENTATION.HORIZONTAL; } }
    public bool ver { get { return stretching == STRETCHING_ORIENTATION.BOTH || stretching == STRETCHING_ORIENTATION.VERTICAL; } }

    // public functions


    public void SetWidth(float newWidth) {
        SetSize(newWidth, height);
    }

    public void SetHeight(float newHeight) {
        SetSize(width, newHeight);
    }

    public void SetSize(float newWidth, float newHeight) {
        // Returns early when both sizes are nearly unchanged, so repeated calls with the same size
        // do not rebuild the vertices.
        if (Mathf.Approximately(width, newWidth) && Mathf.Approximately(height, newHeight)) {
            return;
        }

        if (width < 0) {
            width = 0;
        }

        if (height < 0) {
            height = 0;
        }

        width = newWidth;
        height = newHeight;

        // Recomputes the vertices from the new width and height, then re-aligns them and refreshes
        // the center and bounds.
        UpdateVertices();
    }

    public void SetInnerWidth(float innerWidth) {
        // Adds the scaled texture width to the inner width. For example, a 64-pixel texture with
        // uiScale 0.15625 adds 10, so an inner width of 30 gives a full width of 40.
        innerWidth += textureSize.x * uiScale;

        SetWidth(innerWidth);
    }

    public void SetInnerHeight(float innerHeight) {
        innerHeight += textureSize.y * uiScale;

        SetHeight(innerHeight);
    }

    public void SetInnerSize(float innerWidth, float innerHeight) {
        innerWidth += textureSize.x * uiScale;
        innerHeight += textureSize.y * uiScale;

        SetSize(innerWidth, innerHeight);
    }
}
