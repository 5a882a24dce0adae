/*
 * Keeps the mesh for one user interface sprite and plays texture-frame animations on it. Init
 * reuses the mesh on the MeshFilter or builds one; CreateMesh, UpdateVertices and UpdateUVs call
 * the virtual hooks CalculateVertices, CalculateTriangles and CalculateUVs, which are empty here,
 * then align the vertices, store the center and recalculate bounds. Aggregate gathers the textures
 * and frames of every state in States for packing, and the frames' uv rects then feed DefaultUVs,
 * GetUVs and SetFrame. Play chooses an animation and registers the sprite with
 * SpriteAnimationPump, whose calls to StepAnim advance frames over time and call Finish when a
 * limited loop count runs out.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public partial class PackableSprite : PackableStub, ISpriteAggregator, ISpriteAnimatable, ISpritePackable {

    public enum ANCHOR_HOR {
        NONE,
        LEFT,
        RIGHT,
        CENTER
    }

    public enum ANCHOR_VER {
        NONE,
        TOP,
        BOTTOM,
        CENTER
    }

    public ANCHOR_HOR horizontal = ANCHOR_HOR.CENTER;
    public ANCHOR_VER vertical = ANCHOR_VER.CENTER;

    public float width;
    public float height;

    /// <summary>
    /// Pixel size of the first aggregated texture, or zero when Aggregate found none; subclasses
    /// scale it by uiScale.
    /// </summary>
    [HideInInspector] public Vector2 textureSize = Vector3.zero;

    public float uiScale = 0.15625f;
    /// <summary>
    /// UV rect of the current frame, which CalculateUVs implementations read when filling
    /// per-vertex UVs.
    /// </summary>
    protected Rect _uvs;

    protected Mesh _mesh = null;
    protected int _numVertices = 0;
    protected int _numTriangles = 0;
    protected Vector3 _center;

    public TextureAnim[] TextureAnimations = new TextureAnim[0];
    public Color SpriteColor = Color.white;

    // ISpriteAggregator
    Texture2D[] AggregateTextures;
    CSpriteFrame[] AggregateFrames;

    // temporary props
    int _loops = 0;
    // pointer to current animation
    TextureAnim _animation = null;
    // current time since animation start
    float _time = 0;
    [HideInInspector] public int currentFrame = 0;
    [HideInInspector] public int currentState = 0;

    // container props
    ISpriteAnimatable _prev;
    ISpriteAnimatable _next;

    public Vector3 center { get { return _center; } }

    // initialization

    void Awake() {
        Init();
    }

    // convenience init
    public virtual void Init() {
        // The null check makes repeated Init calls do nothing once a mesh is held.
        if (_mesh == null) {
            var mf = GetComponent<MeshFilter>();
            _mesh = mf.sharedMesh;
            GetMeshParams();

            if (_mesh == null) {
                // No shared mesh on the filter, so a new one is built and assigned; otherwise the
                // existing mesh is kept and only the current frame's UVs are taken.
                RecreateMesh();
            } else {
                _uvs = DefaultUVs;
            }
        }
    }

    protected virtual void GetMeshParams() {
        // Default quad: 4 corners and 2 triangles, so CreateMesh allocates 6 triangle indices.
        _numVertices = 4;
        _numTriangles = 2;
    }

    protected void UpdateVertices() {
        Vector3[] vertices = _mesh.vertices;

        // Vertices are computed and aligned before they are written back, and the center is then
        // taken from the aligned positions.
        CalculateVertices(vertices);
        UpdateAlign(vertices);

        _mesh.vertices = vertices;

        UpdateCenter(vertices);
        UpdateBounds(_mesh);
    }

    protected void UpdateUVs() {
        // Takes the UV rect of the current state and frame before CalculateUVs reads _uvs, so
        // callers must set currentState and currentFrame first.
        _uvs = DefaultUVs;
        Vector3[] vertices = _mesh.vertices;
        Vector2[] uvs = _mesh.uv;

        CalculateUVs(vertices, uvs);
        _mesh.uv = uvs;
    }

    protected virtual void RecreateMesh() {
        _uvs = DefaultUVs;
        _mesh = CreateMesh();
        MeshFilter mf = GetComponent<MeshFilter>();
        mf.sharedMesh = _mesh;
    }

    protected virtual Mesh CreateMesh() {
        // Sets the vertex and triangle counts first, because the array sizes below depend on them.
        GetMeshParams();

        var triangles = new int[_numTriangles * 3];
        var uvs = new Vector2[_numVertices];
        var vertices = new Vector3[_numVertices];
        var colors = new Color[_numVertices];

        CalculateVertices(vertices);
        CalculateTriangles(triangles);
        // UVs are computed from the unaligned vertices; alignment then shifts positions only.
        CalculateUVs(vertices, uvs);
        UpdateAlign(vertices);
        UpdateColors(colors);

        var mesh = new Mesh();
        // Vertices are assigned before triangles so the triangle indices refer to existing
        // vertices when Unity checks them.
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.colors = colors;

        UpdateCenter(vertices);
        UpdateBounds(mesh);

        return mesh;
    }

    public virtual void Reinitialize() {
        GetTextureSize();
        RecreateMesh();
    }

    // methods for what to read in CreateMesh

    protected virtual void CalculateVertices(Vector3[] vertices) {

    }

    protected virtual void CalculateTriangles(int[] triangles) {

    }

    protected virtual void CalculateUVs(Vector3[] vertices, Vector2[] uvs) {

    }

    protected virtual void UpdateCenter(Vector3[] vertices) {
        Vector3 min;
        Vector3 max;
        GetMinMax(vertices, out min, out max);
        // Midpoint of the axis-aligned box around the vertices.
        _center = (min + max) / 2;
    }

    protected virtual void UpdateBounds(Mesh mesh) {
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
    }

    protected virtual void UpdateAlign(Vector3[] vertices) {
        Vector3 min;
        Vector3 max;
        GetMinMax(vertices, out min, out max);
        
        Vector2 shift = Vector2.zero;

        // Moves the chosen edge or midpoint onto the local origin. For example, with vertices
        // spanning x from 2 to 6, LEFT shifts by -2, RIGHT by -6 and CENTER by -4, giving -2 to 2.
        // NONE leaves the axis unshifted.
        switch (horizontal) {
            case ANCHOR_HOR.LEFT:
                shift.x = -min.x;
                break;
            case ANCHOR_HOR.RIGHT:
                shift.x = -max.x;
                break;
            case ANCHOR_HOR.CENTER:
                shift.x = -(min.x + max.x)/2;
                break;
        }

        switch (vertical) {
            case ANCHOR_VER.TOP:
                shift.y = -max.y;
                break;
            case ANCHOR_VER.BOTTOM:
                shift.y = -min.y;
                break;
            case ANCHOR_VER.CENTER:
                shift.y = -(min.y + max.y)/2;
                break;
        }

        // Only x and y are shifted; z stays as computed.
        for (int i = 0; i < vertices.Length; ++i) {            
            vertices[i].x += shift.x;
            vertices[i].y += shift.y;
        }
    }

    protected virtual void UpdateColors(Color[] colors) {
        for (int i = 0; i < colors.Length; ++i) {            
            colors[i] = SpriteColor;
        }
    }

    protected virtual void SetColor(Color color) {
        SpriteColor = color;
        UpdatedColor();
    }

    public virtual void UpdatedColor() {
        Color[] colors = _mesh.colors;
        UpdateColors(colors);
        _mesh.colors = colors;
    }

    // UV routine
    public Rect DefaultUVs {
        get {
            // Falls back to the whole texture, 0 to 1, when no frame can be found.
            Rect uvs = new Rect(0, 0, 1, 1);
            CSpriteFrame frame = DefaultFrame;
            if (frame != null) {
                uvs = frame.uvs;
            }
            return uvs;
        }
    }

    public Rect GetUVs(int stateIndex, int frameIndex) {
        Rect uvs = new Rect(0, 0, 1, 1);
        CSpriteFrame frame = GetFrame(stateIndex, frameIndex);
        if (frame != null) {
            uvs = frame.uvs;
        }
        return uvs;
    }

    public void Show(bool show) {
        renderer.enabled = show;
    }

    private void GetTextureSize() {    
    }

    // ISpriteAggregator
    public override void Aggregate(PathFromGUIDDelegate guid2Path, LoadAssetDelegate load, GUIDFromPathDelegate path2Guid) {
        // The two lists stay index-aligned: the texture at each index belongs to the frame at the
        // same index.
        List<Texture2D> textures = new List<Texture2D>();
        List<CSpriteFrame> frames = new List<CSpriteFrame>();

        foreach (TextureAnim anim in States) {
            anim.Allocate();

            // When there are at least as many GUIDs as paths, each GUID is resolved to a path, its
            // texture is loaded and paired with the frame already stored, and the paths are
            // cleared. Otherwise, GUIDs and fresh frames are built from the paths.
            if (anim.frameGUIDs.Length >= anim.framePaths.Length) {
                for (int i = 0; i < anim.frameGUIDs.Length; ++i) {
                    string path = guid2Path(anim.frameGUIDs[i]);
                    Object obj = load(path, typeof(Texture2D));
                    textures.Add(obj as Texture2D);
                    frames.Add(anim.spriteFrames[i]);
                }
                anim.framePaths = new string[0];
            } else {
                anim.frameGUIDs = new string[anim.framePaths.Length];
                anim.spriteFrames = new CSpriteFrame[anim.framePaths.Length];

                for (int i = 0; i < anim.spriteFrames.Length; i++) {
                    anim.spriteFrames[i] = new CSpriteFrame();
                }

                for (int i = 0; i < anim.framePaths.Length; ++i) {
                    anim.frameGUIDs[i] = path2Guid(anim.framePaths[i]);
                    Object obj = load(anim.framePaths[i], typeof(Texture2D));
                    textures.Add(obj as Texture2D);
                    frames.Add(anim.spriteFrames[i]);
                }
            }
        }

        AggregateTextures = textures.ToArray();
        AggregateFrames = frames.ToArray();
       
        if (textures.Count > 0) {
           Texture2D source=textures[0];
            
            // The size comes from the first texture only.
            textureSize = new Vector2(source.width, source.height);
        } else {
            textureSize = Vector2.zero;
        }
    }

    public override Texture2D[] SourceTextures {
        get {
            return AggregateTextures;
        }
    }
    
    public override CSpriteFrame[] SpriteFrames {
        get {
            return AggregateFrames;
        }
    }

    public override CSpriteFrame DefaultFrame {
        get {
            return GetFrame(currentState, currentFrame);
        }
    }

    protected CSpriteFrame GetFrame(int stateIndex, int frameIndex) {
        // With no states the upper bound is -1, so the clamp gives -1 and the method returns null;
        // an empty frame list behaves the same way.
        stateIndex = Mathf.Clamp(stateIndex, 0, States.Length - 1);
        if (stateIndex >= 0) {
            frameIndex = Mathf.Clamp(frameIndex, 0, States[stateIndex].spriteFrames.Length - 1);
            if (frameIndex >= 0) {
                return States[stateIndex].spriteFrames[frameIndex];
            }
        }
        return null;
    }

    public override Material GetPackedMaterial(out string errString) {
        // The message is filled in on every call; the material comes from the renderer's
        // sharedMaterial.
        errString = "Sprite \"" + name + "\" has not been assigned a material!";
        Renderer renderer = GetComponent<Renderer>();
        return renderer.sharedMaterial;
    }

    /// <summary>
    /// Always true; the setter ignores its value.
    /// </summary>
    public override bool DoNotTrimImages { get { return true; } set {} }

    public override void SetUVs(Rect uvs) {
        Init();
    }
    
    // ISpriteAnimatable
    public TextureAnim[] States {
        get {
            return TextureAnimations;
        }
        set {
            TextureAnimations = value;
        }
    }
    public Color Color {
        get { return SpriteColor; }
        set { SetColor(value); }
    }
    public bool SupportsArbitraryAnimations {
        get { return true; }
    }

    public SpriteRoot.ANCHOR_METHOD Anchor {
        // Reports a fixed anchor, independent of the horizontal and vertical fields.
        get { return SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER; }
    }

    public void Play(TextureAnim a) {
        if (a == null) {
            return;
        }
        // Calling Play again with the animation already playing does nothing and does not restart
        // it.
        if (a!=_animation) {
            // Setting -1 makes SetFrame's index check pass, so frame 0's UVs are applied even if
            // frame 0 was already shown.
            currentFrame = -1;
            _animation = a;
            _time = 0;
            _loops = 0;
            // Stop comes before Resume, so the sprite is removed from the pump and then added back
            // now that _animation is set.
            Stop();
            Resume();
            SetFrame(a, 0);
        }
    }

    public void Play(string name) {
        foreach (TextureAnim anim in TextureAnimations) {
            // The first animation with a matching name is played; if none matches, nothing
            // changes.
            if (anim.name == name) {
                Play(anim);
                break;
            }
        }
    }

    public void Play(int index) {
        TextureAnim anim = TextureAnimations[index];
        Play(anim);
    }

    public void Play() {
        Play(0);
    }

    public void Resume() {
        if (_animation != null) {
            SpriteAnimationPump.Add(this);
        }
    }

    public void Stop() {
        SpriteAnimationPump.Remove(this);
    }

    public void Rewind() {
        // SetFrame changes the UVs only when the current frame is not already 0.
        SetFrame(_animation, 0);
        Stop();
    }

    void Finish() {
        // Every branch except Play_Default_Anim and Revert_To_Static stops the animation before
        // acting on the game object.
        switch (_animation.onAnimEnd) {
            case UVAnimation.ANIM_END_ACTION.Do_Nothing:
                Stop();
                break;
            case UVAnimation.ANIM_END_ACTION.Deactivate:
                Stop();
                gameObject.active = false;
                break;
            case UVAnimation.ANIM_END_ACTION.Destroy:
                Stop();
                Destroy(gameObject);
                break;
            case UVAnimation.ANIM_END_ACTION.Hide:
                Stop();
                MeshRenderer mr = GetComponent<MeshRenderer>();
                if (mr != null) {
                    mr.enabled = false;
                }
                break;
            case UVAnimation.ANIM_END_ACTION.Play_Default_Anim:
                // Plays the animation at index 0.
                Play();
                break;
            case UVAnimation.ANIM_END_ACTION.Revert_To_Static:
                Rewind();
                break;
        }
    }

    void SetFrame(TextureAnim a, int index) {
        // Rewrites the mesh UVs only when the frame index changes.
        if (currentFrame != index) {
            currentFrame = index;
            Vector2[] uvs = _mesh.uv;

            _uvs = a.spriteFrames[index].uvs;
            CalculateUVs(_mesh.vertices, uvs);

            _mesh.uv = uvs;
        }
    }

    public void SetState(int stateIndex) {
        SetStateFrame(stateIndex, 0);
        UpdateUVs();
    }

    public void SetStateFrame(int stateIndex, int frameIndex) {
        if (States.Length > 0) {
            stateIndex = Mathf.Clamp(stateIndex, 0, States.Length - 1);
            // Clamps into range. For example, with 3 states, a call with state 5 and frame 9 picks
            // state 2 and, if that state has 4 GUIDs, frame 3.
            frameIndex = Mathf.Clamp(frameIndex, 0, States[stateIndex].frameGUIDs.Length - 1);
        } else {
            stateIndex = 0;
            frameIndex = 0;
        }

        // Only stores the indices; the mesh UVs are not touched here, which is why SetState calls
        // UpdateUVs afterwards.
        if (stateIndex != currentState || frameIndex != currentFrame) {
            currentState = stateIndex;
            currentFrame = frameIndex;
        }
    }

    // ISpriteAnimatable impl

    public bool StepAnim(float dt) {
        if (_animation != null) {
            _time += dt;
            // Converts elapsed seconds into a frame index. For example, at framerate 10 with 4
            // frames, 0.45 s gives index 4, past the end, so one cycle of 0.4 s is subtracted and
            // _time becomes 0.05.
            float time = _time * _animation.framerate;
            int nextFrame = Mathf.FloorToInt(time);

            if (nextFrame >= _animation.spriteFrames.Length) {
                // A loopCycles of 0 or less never finishes; a positive value calls Finish on the
                // cycle that reaches it.
                if (_animation.loopCycles > 0) {
                    ++_loops;
                    if (_animation.loopCycles == _loops) {
                        Finish();
                    }
                }
                _time -= _animation.spriteFrames.Length / _animation.framerate;
            } else {
                SetFrame(_animation, nextFrame);
                // Returns true only when a frame inside the cycle was applied; a wrap-around step
                // returns false.
                return true;
            }
        }
        return false;
    }

    public ISpriteAnimatable prev {
        get { return _prev; }
        set { _prev = value; }
    }

    public ISpriteAnimatable next {
        get { return _next; }
        set { _next = value; }
    }

    GameObject ISpriteAggregator.gameObject {
        get { return gameObject; }
    }

    GameObject ISpritePackable.gameObject {
        get { return gameObject; }
    }
}
