/*
 * Builds a nine-piece frame in edit mode. Each piece is a PackedSprite on a new child object, and
 * its natural size is its stored texture size times uiScale. In the editor, the first OnEnable
 * calls Init, which clears all children, creates the pieces, then applies material, bleed
 * compensation, layout and color. UpdateSizesAndPositions resets every piece to natural size,
 * places the corners, stretches the edges between them and fills the middle with the center. The
 * public setters compare against the stored value and skip work when nothing changed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CompositeFrame : MonoBehaviour {
    public enum ROTATION {
        ROT_0 = 0,
        ROT_90 = 90,
        ROT_180 = 180,
        ROT_270 = 270
    }
    public enum FLIP {
        NO_FLIP = 0,
        FLIP_HOR,
        FLIP_VER,
        FLIP_BOTH
    }
    public enum LAYOUT {
        CUSTOM = 0,
        AUTO_ROTATE,
        AUTO_FLIP
    }
    public enum ORIENTATION {
        HORIZONTAL,
        VERTICAL,
        BOTH
    }

    
    [System.Serializable]
    public class Piece {
        /// <summary>
        /// Texture dimensions are in pixels and become world sizes only through the frame's uiScale
        /// in ResetSize.
        /// </summary>
        public PackedSprite sprite;
        public float textureWidth;
        public float textureHeight;
        public string textureGUID;
        public FLIP flip;
        public ROTATION rotation;
        public string name;

        /// <summary>
        /// Set by Init. ResetSize and UpdateMaterial dereference it, so Init must run before them.
        /// </summary>
        public CompositeFrame _frame;

        public Piece(string name) {
            this.name = name;
        }
    
        public void Init(CompositeFrame frame) {
            _frame = frame;
            CreateGameObject();
        }
        
        public bool FixTexture() {
            return false;
        }
    
        /// <summary>
        /// Extent along the frame's x axis, swapped for 90 and 270 degrees; Abs removes any
        /// negative flip sign.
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
        
        public void SetPosition(float x, float y, float z) {
            if(sprite != null) {
                Vector3 v = new Vector3(x, y, z);
                sprite.transform.localPosition = v;
            }
        }
    
        /// <summary>
        /// UpdateRotation passes an int, so this float overload is chosen rather than the one
        /// taking ROTATION.
        /// </summary>
        public void SetRotation(float rotation) {
            if(sprite != null) {
                sprite.transform.localEulerAngles = new Vector3(0, 0, rotation);
            }
        }
    
        /// <summary>
        /// The current height is kept, because the height getter reads it back from the sprite.
        /// </summary>
        public void SetWidth(float w) {
            SetSize(w, height);
        }

        
    
        public void SetHeight(float h) {
            SetSize(width, h);
        }

        /// <summary>
        /// Flip signs are recomputed from flip on each call. The extents are swapped onto sprite
        /// axes for 90 and 270 degrees.
        /// </summary>
        public void SetSize(float w, float h) {
	        if(sprite != null) {
	            float hor = (flip == FLIP.FLIP_HOR || flip == FLIP.FLIP_BOTH) ? -1 : 1;
	            float ver = (flip == FLIP.FLIP_VER || flip == FLIP.FLIP_BOTH) ? -1 : 1;
	
	            if(rotation == ROTATION.ROT_90 || rotation == ROTATION.ROT_270) {
	                sprite.SetSize(h*hor, w*ver);
	            } else {
	                sprite.SetSize(w*hor, h*ver);
	            }
	        }
	    }

        
        
        /// <summary>
        /// Natural size: a 256-pixel texture at the default uiScale of 40/256 gives 40 units.
        /// </summary>
        public void ResetSize() {
            float swidth = textureWidth * _frame.uiScale;
            float sheight = textureHeight * _frame.uiScale;
    
            SetSize(swidth, sheight);
        }
    
        public void UpdateMaterial() {
            if(_frame.material != null && sprite != null) {
                sprite.SetMaterial(_frame.material);
            }
        }

        public void SetColor(Color color) {
            if(sprite != null) {
                sprite.SetColor(color);
            }
        }
    
        public void Show(bool show) {
            if(sprite != null) {
                sprite.Hide(!show);
            }
        }

        /// <summary>
        /// Size follows rotation because rotation decides which sprite axis gets which extent.
        /// </summary>
        public void UpdateRotation() {
            SetRotation((int)rotation);
            ResetSize();
        }

        public void SetSpriteBleedCompensation(Vector2 bleedCompensation) {
            if(sprite != null) {
                sprite.bleedCompensation = bleedCompensation;
            }
        }
    
        /// <summary>
        /// Does nothing when the rotation is unchanged.
        /// </summary>
        public void SetRotation(ROTATION newRotation) {
            if(rotation != newRotation) {
                rotation = newRotation;
                UpdateRotation();
            }
        }
    
        public void SetFlip(FLIP newFlip) {
            if(flip != newFlip) {
                flip = newFlip;
                ResetSize();
            }
        }
        
        public Texture2D texture {
            get {
    	            return null;
            }
        }
        
        public void SetTexture(Texture2D newTexture) {
        }

        /// <summary>
        /// Flip and rotation each resize the piece only if their value changed.
        /// </summary>
        public void SetPiece(Texture2D texture, FLIP flip, ROTATION rotation) {
            SetTexture(texture);
            SetFlip(flip);
            SetRotation(rotation);
        }
        
        /// <summary>
        /// A piece with an empty GUID gets no object, leaving sprite null so its width and height
        /// read 0. Otherwise a new child on the frame's layer is created at the frame origin.
        /// </summary>
        public void CreateGameObject() {
            if(textureGUID != string.Empty) {
                GameObject pieceGO = new GameObject(name);
                pieceGO.transform.parent = _frame.transform;
                pieceGO.transform.localPosition = Vector3.zero;
                pieceGO.layer = _frame.gameObject.layer;
                sprite = pieceGO.AddComponent<PackedSprite>();
                
                // Material, then rotation (which also sizes), then bleed compensation, then the
                // natural size once more.
                UpdateMaterial();
                UpdateRotation();
                SetSpriteBleedCompensation(_frame.bleedCompensation);
                ResetSize();
            }
        }
    }

    public LAYOUT layout;
    public float width;
    public float height;
    public Material material;
    public Vector2 bleedCompensation;
    public ORIENTATION orientation = ORIENTATION.BOTH;
    public Piece center     = new Piece("Center");
    public Piece left       = new Piece("Left");
    public Piece right      = new Piece("Right");
    public Piece top        = new Piece("Top");
    public Piece bottom     = new Piece("Bottom");
    public Piece leftTop    = new Piece("Left Top");
    public Piece rightTop   = new Piece("Right Top");
    public Piece leftBottom = new Piece("Left Bottom");
    public Piece rightBottom= new Piece("Right Bottom");
    /// <summary>
    /// World units per texture pixel.
    /// </summary>
    public float uiScale = 40/256f;
    public Color color = Color.white;
    /// <summary>
    /// Public and serialized, so once set, later OnEnable calls skip Init and the children it built
    /// survive.
    /// </summary>
    public bool wasInitilized;
    
    public bool showGizmoFrame = true;

    /// <summary>
    /// Outside the editor Application.isEditor is false, so pieces are never built here.
    /// </summary>
    private void OnEnable() {
        if (Application.isEditor)
        {
            if (!wasInitilized) {
                wasInitilized = true;
                Init();
            }
        }
        
    }

    /// <summary>
    /// DestroyChildren removes every child of this transform, not only earlier pieces.
    /// SetMaterial(material) passes the stored value, so its change check skips the update; the
    /// pieces already took the material in CreateGameObject.
    /// </summary>
    public void Init() {
        DestroyChildren();
        
        leftTop.Init(this);
        top.Init(this);
        rightTop.Init(this);
        left.Init(this);
        center.Init(this);
        right.Init(this);
        leftBottom.Init(this);
        bottom.Init(this);
        rightBottom.Init(this);
        
        SetMaterial(material);
        UpdateBleedCompensation();
        UpdateSizesAndPositions();
        UpdateColor();
    }

    public void SetMaterial(Material newMaterial) {
        if(material != newMaterial) {
            material = newMaterial;
            leftTop.UpdateMaterial();
            top.UpdateMaterial();
            rightTop.UpdateMaterial();
            left.UpdateMaterial();
            center.UpdateMaterial();
            right.UpdateMaterial();
            leftBottom.UpdateMaterial();
            bottom.UpdateMaterial();
            rightBottom.UpdateMaterial();
        }
    }

    public void SetBleedCompensation(Vector2 newBleedCompensation) {
        if(bleedCompensation != newBleedCompensation) {
            bleedCompensation = newBleedCompensation;
            UpdateBleedCompensation();
        }
    }

    /// <summary>
    /// Pieces without a sprite ignore the call.
    /// </summary>
    private void UpdateBleedCompensation() {
        leftTop.SetSpriteBleedCompensation(bleedCompensation);
        top.SetSpriteBleedCompensation(bleedCompensation);
        rightTop.SetSpriteBleedCompensation(bleedCompensation);
        left.SetSpriteBleedCompensation(bleedCompensation);
        center.SetSpriteBleedCompensation(bleedCompensation);
        right.SetSpriteBleedCompensation(bleedCompensation);
        leftBottom.SetSpriteBleedCompensation(bleedCompensation);
        bottom.SetSpriteBleedCompensation(bleedCompensation);
        rightBottom.SetSpriteBleedCompensation(bleedCompensation);
    }
    
    /// <summary>
    /// Only resets each piece to natural size; positions stay as they are until
    /// UpdateSizesAndPositions runs.
    /// </summary>
    public void SetUIScale(float newUIScale) {
        if (uiScale != newUIScale) {
            uiScale = newUIScale;
            ResetSize();
        }
    }

    public void SetSize(float width, float height) {
        this.width = width;
        this.height = height;
        UpdateSizesAndPositions();
    }
    
    public void SetWidth(float width) {
        SetSize(width, height);
    }
    
    public void SetHeight(float height) {
        SetSize(width, height);
    }
    
    /// <summary>
    /// The edge thicknesses added here are the ones from the last layout.
    /// </summary>
    public void SetInnerSize(float width, float height) {
        SetSize(width + left.width + right.width, height + top.height + bottom.height);
    }
    
    public void SetInnerWidth(float width) {
        SetSize(width + left.width + right.width, height);
    }
    
    public void SetInnerHeight(float height) {
        SetSize(width, height + top.height + bottom.height);
    }
    
    public void ResetSize() {
        leftTop.ResetSize();
        top.ResetSize();
        rightTop.ResetSize();
        left.ResetSize();
        center.ResetSize();
        right.ResetSize();
        leftBottom.ResetSize();
        bottom.ResetSize();
        rightBottom.ResetSize();
    }
    
    public void SetColor(Color newColor) {
        if(color != newColor) {
            color = newColor;
            UpdateColor();
        }
    }
    
    public void UpdateColor() {
        leftTop.SetColor(color);
        top.SetColor(color);
        rightTop.SetColor(color);
        left.SetColor(color);
        center.SetColor(color);
        right.SetColor(color);
        leftBottom.SetColor(color);
        bottom.SetColor(color);
        rightBottom.SetColor(color);
    }
    
    /// <summary>
    /// Walks backwards because DestroyImmediate removes the child from the list at once, so a
    /// forward index would skip children.
    /// </summary>
    private void DestroyChildren() {
        for(int i = transform.childCount - 1; i >= 0; i--) {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }
    
    public void Show(bool show) {
        leftTop.Show(show);
        top.Show(show);
        rightTop.Show(show);
        left.Show(show);
        center.Show(show);
        right.Show(show);
        leftBottom.Show(show);
        bottom.Show(show);
        rightBottom.Show(show);
    }
    
    /// <summary>
    /// ResetSize first, so corners and edge thicknesses start from natural size on every pass; with
    /// 40x40 corners in a 200x100 frame, the top-left sits at (-80, 30) and the top edge is 120
    /// wide.
    /// </summary>
    public void UpdateSizesAndPositions() {
        ResetSize();

        leftTop.SetPosition(-width/2f + leftTop.width/2f, height/2f - leftTop.height/2f, 0);
        float leftAddHor = leftTop.width;
        float leftAddVer = leftTop.height;
        
        rightTop.SetPosition(width/2f - rightTop.width/2f, height/2f - rightTop.height/2f, 0);
        float rightAddHor = rightTop.width;
        float rightAddVer = rightTop.height;

        top.SetWidth (width - leftAddHor - rightAddHor);
        top.SetPosition((leftAddHor - rightAddHor)/2f,  height/2f - top.height/2f, 0);
        float topAddVer = top.height;

        leftBottom.SetPosition(-width/2f + leftBottom.width/2f, -height/2f + leftBottom.height/2f, 0);
        float leftAddHor2 = leftBottom.width;
        float leftAddVer2 = leftBottom.height;

        rightBottom.SetPosition(width/2f - rightBottom.width/2f, -height/2f + rightBottom.height/2f, 0);
        float rightAddHor2 = rightBottom.width;
        float rightAddVer2 = rightBottom.height;

        bottom.SetWidth (width - leftAddHor2 - rightAddHor2);
        bottom.SetPosition((leftAddHor2 - rightAddHor2)/2f, -height/2f + bottom.height/2f, 0);
        float bottomAddVer = bottom.height;

        // SetHeight keeps the natural width set by ResetSize and fills between the two corners.
        left.SetHeight(height - leftAddVer - leftAddVer2);
        left.SetPosition(-width/2f + left.width/2f, (leftAddVer2 - leftAddVer)/2f, 0);
        float leftAddHor3 = left.width;

        right.SetHeight(height - rightAddVer - rightAddVer2);
        right.SetPosition(width/2f - right.width/2f, (rightAddVer2 - rightAddVer)/2f, 0);
        float rightAddHor3 = right.width;

        // The center comes last because it depends on all four edges.
        center.SetSize(width - leftAddHor3 - rightAddHor3, height - topAddVer - bottomAddVer);
        center.SetPosition((leftAddHor3 - rightAddHor3)/2f, (bottomAddVer - topAddVer)/2f, 0);
    }
}
