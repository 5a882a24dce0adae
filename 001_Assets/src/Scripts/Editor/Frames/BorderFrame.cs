/*
 * Builds a nine-piece frame in edit mode from SpriteRoot prefabs, with one instance per piece as a
 * child of this object. UpdatePieces first creates or refreshes every piece, then lays them out
 * inside the outer width and height. Corners keep their prefab size. The top and bottom edges
 * stretch between the corners, and the left and right edges stretch between them vertically. The
 * center fills what the edges leave. Every size setter stores the outer size and re-runs
 * UpdatePieces; the inner-size setters add the current edge thicknesses first.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BorderFrame : MonoBehaviour
{
    /// <summary>
    /// Values are degrees; Init casts them to int and writes them as the instance's z euler angle.
    /// </summary>
    public enum ROTATION {
        NONE = 0,
        ROT_90 = 90,
        ROT_180 = 180,
        ROT_270 = 270
    }
    /// <summary>
    /// Only the sign of each axis is used: horizontal negates the width passed to the sprite,
    /// vertical negates the height.
    /// </summary>
    public enum FLIP {
        NONE=0,
        HORIZONTAL = 1,
        VERTICAL=2,
        BOTH = 3
    }
    
    [System.Serializable]
    public class Piece {
        public SpriteRoot spritePrefab;
        public FLIP flip;
        public ROTATION rotation;

        /// <summary>
        /// The live instance, and the prefab it was made from; Init compares the two to decide
        /// whether to rebuild.
        /// </summary>
        [HideInInspector]
        public SpriteRoot sprite;
        [HideInInspector]
        public SpriteRoot oldSpritePrefab;
        /// <summary>
        /// Sign multipliers of 1 or -1 that Init derives from flip and SetSize multiplies into
        /// every size it sends.
        /// </summary>
        private float _flipHor = 1f;
        private float _flipVer = 1f;
        
        /// <summary>
        /// Extent along the frame's x axis. For 90 and 270 degrees this is the sprite's height, and
        /// Abs removes the flip sign; a 20x40 sprite at ROT_90 reads width 40.
        /// </summary>
        public float width {
            get {
                if (sprite == null)
                    return 0;
                return Mathf.Abs((rotation == ROTATION.ROT_90 || rotation == ROTATION.ROT_270) ? sprite.height : sprite.width);
            }
        }

        public float height {
            get {
                if (sprite == null)
                    return 0;
                return Mathf.Abs((rotation == ROTATION.ROT_90 || rotation == ROTATION.ROT_270) ? sprite.width : sprite.height);
            }
        }

        public SpriteRoot spr {
            get {
                return sprite;
            }
        }

        /// <summary>
        /// Rebuilds the instance when the prefab changed or the instance is gone, then reapplies
        /// flip, rotation and bleed compensation on every call, so inspector edits take effect at
        /// the next UpdatePieces.
        /// </summary>
        public void Init(BorderFrame paver) {
            if(oldSpritePrefab != spritePrefab || (sprite == null && spritePrefab != null)) {
                if(sprite != null)
                    DestroyImmediate(sprite.gameObject);
                oldSpritePrefab = spritePrefab;
        
                // With no prefab the piece stays empty and its width and height read 0, so the
                // layout treats it as absent.
                if(spritePrefab == null) {
                    sprite = null;
                    SetSize(0, 0);
                    return;
                }
                
                GameObject o = Instantiate(spritePrefab.gameObject) as GameObject;
                o.name = spritePrefab.gameObject.name;
                o.transform.parent = paver.transform;
                o.transform.localPosition = Vector3.zero;
                o.transform.localScale = new Vector3(1f, 1f, 1f);

                sprite = o.GetComponent<SpriteRoot>();
                // Middle-center anchoring makes localPosition the piece's center, which the
                // half-extent offsets in UpdatePieces rely on.
                sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER);
                SetSize(spritePrefab.width, spritePrefab.height);
            }

            if(sprite != null) {
                _flipHor = (flip == FLIP.HORIZONTAL || flip == FLIP.BOTH) ? -1 : 1;
                _flipVer = (flip == FLIP.VERTICAL || flip == FLIP.BOTH) ? -1 : 1;
        
                SetSpriteRotation((int)rotation);
                // When the frame override is set, the frame's value replaces the prefab's own.
                SetSpriteBleedCompensation(paver.bleedCompensationOverride ? paver.bleedCompensation : spritePrefab.bleedCompensation);
            }
        }
        
        /// <summary>
        /// Returns the piece to its prefab size; SetSize swaps the axes for rotated pieces.
        /// </summary>
        public void ResetSize() {
            float width = spritePrefab != null ? spritePrefab.width : 0;
            float height = spritePrefab != null ? spritePrefab.height : 0;
            
            SetSize(width, height);
        }
        
        /// <summary>
        /// The height stays at the prefab's natural height.
        /// </summary>
        public void SetWidth(float w) {
            float h = spritePrefab != null ? spritePrefab.height : 0;
            SetSize(w, h);
        }
        
        public void SetHeight(float h) {
            float w = spritePrefab != null ? spritePrefab.width : 0;
            SetSize(w, h);
        }
        
        /// <summary>
        /// Takes extents along the frame's axes. For 90 and 270 degrees they are swapped onto the
        /// sprite's own axes, and the flip signs are applied; w=100, h=10 at ROT_90 without flip
        /// calls the sprite with (10, 100).
        /// </summary>
        public void SetSize(float w, float h) {
            if(sprite != null) {
                if (rotation == ROTATION.ROT_90 || rotation == ROTATION.ROT_270) {
                    SetSpriteSize(h*_flipHor, w*_flipVer);
                } else {
                    SetSpriteSize(w*_flipHor, h*_flipVer);
                }
            }
        }
        
        /// <summary>
        /// Writes the position only when it differs from the current one.
        /// </summary>
        public void SetPosition(float x, float y, float z) {
            if(sprite != null) {
                Vector3 v = new Vector3(x, y, z);
                if(sprite.transform.localPosition != v) {
                    sprite.transform.localPosition = v;
                }
            }
        }
        
        /// <summary>
        /// Callers guard sprite against null; the size is sent only if it changed.
        /// </summary>
        private void SetSpriteSize(float w, float h) {
            if (sprite.width != w || sprite.height != h) {
                sprite.SetSize(w, h);
            }
        }
        
        private void SetSpriteRotation(float rotation) {
            if(sprite.transform.localEulerAngles.z != rotation) {
                sprite.transform.localEulerAngles = new Vector3(0, 0, rotation);
            }
        }
        
        private void SetSpriteBleedCompensation(Vector2 bleedCompensation) {
            if(sprite.bleedCompensation != bleedCompensation) {
                sprite.bleedCompensation = bleedCompensation;
            }
        }
    }

    public float width;
    public float height;
    public bool showGizmoFrame = true;
    public bool bleedCompensationOverride;
    public Vector2 bleedCompensation;
    public Piece center     = new Piece();
    public Piece left       = new Piece();
    public Piece right      = new Piece();
    public Piece top        = new Piece();
    public Piece bottom     = new Piece();
    public Piece leftTop    = new Piece();
    public Piece rightTop   = new Piece();
    public Piece leftBottom = new Piece();
    public Piece rightBottom= new Piece();

    private void Update() {}
    
    /// <summary>
    /// Every piece is initialised before layout starts, because the layout reads widths and heights
    /// from the instances.
    /// </summary>
    public void UpdatePieces() {
        leftTop.Init(this);
        top.Init(this);
        rightTop.Init(this);
        left.Init(this);
        center.Init(this);
        right.Init(this);
        leftBottom.Init(this);
        bottom.Init(this);
        rightBottom.Init(this);

        // Corners stay at natural size and sit flush in their corner; a 20x20 top-left corner in a
        // 200x100 frame lands at (-90, 40).
        leftTop.ResetSize();
        leftTop.SetPosition(-width/2f + leftTop.width/2f, height/2f - leftTop.height/2f, 0);
        float leftAddHor = leftTop.width;
        float leftAddVer = leftTop.height;
        
        rightTop.ResetSize();
        rightTop.SetPosition(width/2f - rightTop.width/2f, height/2f - rightTop.height/2f, 0);
        float rightAddHor = rightTop.width;
        float rightAddVer = rightTop.height;

        // The top edge spans the gap between the corners, shifted by half their difference; with
        // corners 20 and 30 wide in a width of 200 it is 150 wide at x = -5.
        top.SetWidth(width - leftAddHor - rightAddHor);
        top.SetPosition((leftAddHor - rightAddHor)/2f,  height/2f - top.height/2f, 0);
        float topAddVer = top.height;

        leftBottom.ResetSize();
        leftBottom.SetPosition(-width/2f + leftBottom.width/2f, -height/2f + leftBottom.height/2f, 0);
        float leftAddHor2 = leftBottom.width;
        float leftAddVer2 = leftBottom.height;

        rightBottom.ResetSize();
        rightBottom.SetPosition(width/2f - rightBottom.width/2f, -height/2f + rightBottom.height/2f, 0);
        float rightAddHor2 = rightBottom.width;
        float rightAddVer2 = rightBottom.height;

        bottom.SetWidth(width - leftAddHor2 - rightAddHor2);
        bottom.SetPosition((leftAddHor2 - rightAddHor2)/2f, -height/2f + bottom.height/2f, 0);
        float bottomAddVer = bottom.height;

        // The side edge keeps its current width and fills the height left between its two corners.
        left.SetSize(left.width, height - leftAddVer - leftAddVer2);
        left.SetPosition(-width/2f + left.width/2f, (leftAddVer2 - leftAddVer)/2f, 0);
        float leftAddHor3 = left.width;

        right.SetSize(right.width, height - rightAddVer - rightAddVer2);
        right.SetPosition(width/2f - right.width/2f, (rightAddVer2 - rightAddVer)/2f, 0);
        float rightAddHor3 = right.width;

        // The center takes the width left by the side edges and the height left by the top and
        // bottom edges, so it must come after all four.
        center.SetSize(width - leftAddHor3 - rightAddHor3, height - topAddVer - bottomAddVer);
        center.SetPosition((leftAddHor3 - rightAddHor3)/2f, (bottomAddVer - topAddVer)/2f, 0);
    }
    
    public void SetWidth(float w) {
        SetSize(w, height);
    }
    
    public void SetHeight(float h) {
        SetSize(width, h);
    }
    
    public void SetSize(float w, float h) {
        width = w;
        height = h;
        UpdatePieces();
    }
    
    /// <summary>
    /// The side widths added here are the values from the last layout.
    /// </summary>
    public void SetInnerWidth(float w) {
        SetSize(w + left.width + right.width, height);
    }
    
    public void SetInnerHeight(float h) {
        SetSize(width, h + top.height + bottom.height);
    }
    
    /// <summary>
    /// Sets both axes, then runs a single layout pass.
    /// </summary>
    public void SetInnerSize(float w, float h) {
        width = w + left.width + right.width;
        height = h + top.height + bottom.height;
        UpdatePieces();
    }
}
