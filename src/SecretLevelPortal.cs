/*
 * A portal component that stays tinted and shut until every breakable object listed as blocking it
 * reports broken. Once cleared, it either slides its doors open with particles or plays a break
 * animation that opens the doors, slams them shut again and turns off its collider. Start records
 * the doors' rest positions. After a 0.6 s delayed call, initialisePortal rolls the scheduler's
 * dice, applies the disabled look and runs the first clearance check. Outside callers poll
 * CheckPortal, which schedules another check 0.2 s later while the portal is unused. UsePortal
 * hides the obstructions and disables the trigger.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SecretLevelPortal : MonoBehaviour {
    [Tooltip("- set to true if portal should always be enabled \n- portal will still be disabled untill all obstructions are cleared")]
    public bool AlwaysEnabled;
    /// <summary>
    /// True when the portal starts inside a secret level. Then it opens at once with no animation,
    /// and CheckPortal reports false until the player leaves the trigger.
    /// </summary>
    private bool isEntrancePortal;

    [Tooltip("- disables objects on start and enables them when portal is enabled")]
    public GameObject[] particleEffectsGO;

    [Tooltip("- used on doors and frame sprite when disabled")]
    public Color disabledTint;

    [Tooltip("- objects obstructing portal \n- portal has to check that all are cleared")]
    public List<BreakableItemHelper> objectsBlockingPortal;

    [Tooltip("- level to be loaded by portal \n- if portal is in secret level it will only take you back")]
    public LevelInfo LevelInfo;

    [Tooltip("- UseBitmapAreaSelective in order to mask portals when opening")]
    public Material doorOpenedMaterial;

    [Tooltip("- UseBitmapAreaSelective in order to mask portals when opening")]
    public Material doorClosedMaterial;

    private BoxCollider2D cachedCollider;
    /// <summary>
    /// Set by checkPortal to whether every blocker is broken, which is true for an empty list, and
    /// forced to true by UsePortal.
    /// </summary>
    private bool _isCleared;
    /// <summary>
    /// Once set by UsePortal, CheckPortal stops scheduling checks and checkPortal no longer opens
    /// the doors.
    /// </summary>
    private bool _isUsed;
    /// <summary>
    /// Result of the scheduler's roll. False means clearing the blockers plays the break animation
    /// instead of opening, unless AlwaysEnabled is set.
    /// </summary>
    private bool isNotBroken;

    public SpriteRenderer doorLeft;
    public SpriteRenderer doorRight;
    public SpriteRenderer[] doorFrame;
    /// <summary>
    /// Rest positions that both door animations measure from and that decorateDisabled snaps the
    /// doors back to.
    /// </summary>
    private Vector3 doorLeftInitialLocalPosition;
    private Vector3 doorRightInitialLocalPosition;

    // used for Secret Portal level init
    private bool didBreakAnimation;

    private void Start() {
        if (Grid.Instance.LevelLoadingManager.isPlayinSecretLevel) {
            isEntrancePortal = true;
        }
        cachedCollider = GetComponent<BoxCollider2D>();

        // save locals
        doorLeftInitialLocalPosition = doorLeft.transform.localPosition;
        doorRightInitialLocalPosition = doorRight.transform.localPosition;

        // delay for other objects to initialize.
        DOVirtual.DelayedCall(0.6f, initialisePortal);
    }

    /// <summary>
    /// Runs once, 0.6 s after Start. A portal already marked used only loses its collider.
    /// Otherwise the rest positions are read again after the delay and the dice are rolled, before
    /// the disabled look is applied and the first check runs.
    /// </summary>
    void initialisePortal() {
        if (_isUsed) {
            cachedCollider.enabled = false;
        } else {
            doorLeftInitialLocalPosition = doorLeft.transform.localPosition;
            doorRightInitialLocalPosition = doorRight.transform.localPosition;
            isNotBroken = SecretLevelScheduler.RollDiceForPortal();
        }
        decorateDisabled();

        // check boxes blocking portal separately
        checkPortal();
    }

    /// <summary>
    /// Marks the portal used and hides the blockers unless they were already cleared. Setting
    /// _isCleared also makes later CheckPortal calls report cleared. Passing true restores the
    /// disabled tint and door positions.
    /// </summary>
    public void UsePortal(Boolean decorateUsed = false) {
        _isUsed = true;
        // clear all obstructions
        if (!_isCleared) {
            for (int i = 0; i < objectsBlockingPortal.Count; i++) {
                objectsBlockingPortal[i].gameObject.SetActive(false);
            }
        }
        _isCleared = true;

        // disable collider
        gameObject.GetComponent<BoxCollider2D>().enabled = false;

        if (decorateUsed) {
            decorateDisabled();
            return;
        }
    }

    public bool IsUsed {
        get {
            return _isUsed;
        }
        set {
        }
    }

    /// <summary>
    /// Returns the state from the last check and only schedules a fresh one. For example, the first
    /// call after the last blocker breaks can still return false, and the next call returns true.
    /// </summary>
    public bool CheckPortal() {
        if (!_isUsed) {
            DOVirtual.DelayedCall(0.2f, checkPortal);
        }
        return _isCleared && !isEntrancePortal;
    }

    /// <summary>
    /// Stops at the first blocker that is not yet broken.
    /// </summary>
    void checkPortal() {
        bool result = true;
        for (int i = 0; i < objectsBlockingPortal.Count; i++) {
            if (!objectsBlockingPortal[i].IsBroken()) {
                result = false;
                break;
            }
        }

        _isCleared = result;

        // Entrance portals open instantly with duration 0. A won roll or AlwaysEnabled opens the
        // doors over 2 s. Otherwise the break animation plays.
        if (result && !_isUsed) {
            if (isEntrancePortal) {
                decorateEnabled(0f);
                return;
            } else if (isNotBroken || AlwaysEnabled) {
                decorateEnabled();
            } else {
                showDoorBreakAnimation();
            }
        }
    }

    /// <summary>
    /// Only the player leaving turns an entrance portal into a normal one, and the check runs
    /// straight away rather than waiting for the next CheckPortal.
    /// </summary>
    void OnTriggerExit2D(Collider2D collider) {
        if (collider.CompareTag("Player")) {
            isEntrancePortal = false;
            checkPortal();
        }
    }

    /// <summary>
    /// The flag makes repeated checks play this only once. The doors slide out by 1.1 of their
    /// width over 0.5 s, pause 0.5 s, bounce back to their rest positions, pause 0.5 s, then take
    /// the closed material.
    /// </summary>
    void showDoorBreakAnimation() {
        if (didBreakAnimation) {
            return;
        }
        didBreakAnimation = true;

        doorLeft.GetComponent<SpriteRenderer>().material = doorOpenedMaterial;
        doorRight.GetComponent<SpriteRenderer>().material = doorOpenedMaterial;

        foreach (var item in particleEffectsGO) {
            item.SetActive(true);
        }

        foreach (var item in doorFrame) {
            item.color = Color.white;
        }
        doorRight.color = Color.white;
        doorLeft.color = Color.white;

        Sequence sequence = DOTween.Sequence();
        float animationDuration = 0.5f;

        // A relative move. For example, a door 2 units wide shifts 2.2 units outward.
        sequence.Append(doorLeft.transform.DOBlendableLocalMoveBy(new Vector3(-doorLeft.bounds.size.x * 1.1f, 0, 0), animationDuration).SetEase(Ease.Linear));
        sequence.Join(doorRight.transform.DOBlendableLocalMoveBy(new Vector3(doorRight.bounds.size.x * 1.1f, 0, 0), animationDuration).SetEase(Ease.Linear));

        sequence.AppendInterval(0.5f);

        // Targets the absolute rest x, so the doors end exactly where they started.
        sequence.Append(doorLeft.transform.DOLocalMoveX(doorLeftInitialLocalPosition.x, animationDuration).SetEase(Ease.OutBounce));
        sequence.Join(doorRight.transform.DOLocalMoveX(doorRightInitialLocalPosition.x, animationDuration).SetEase(Ease.OutBounce));

        sequence.AppendInterval(0.5f);

        sequence.AppendCallback(delegate {
            doorLeft.GetComponent<SpriteRenderer>().material = doorClosedMaterial; 
            doorRight.GetComponent<SpriteRenderer>().material = doorClosedMaterial; 
        });
        // Runs while the sequence is being built, so the portal stops triggering before the
        // animation plays.
        GetComponent<Collider2D>().enabled = false;
    }

    /// <summary>
    /// Hides particles, applies the tint and snaps the doors to rest. The door materials are left
    /// as they are.
    /// </summary>
    void decorateDisabled() {
        foreach (var item in particleEffectsGO) {
            item.SetActive(false);
        }

        foreach (var item in doorFrame) {
            item.color = disabledTint;
        }
        doorLeft.color = disabledTint;
        doorRight.color = disabledTint;

        // reset positions for door animation
        doorLeft.transform.localPosition = doorLeftInitialLocalPosition;
        doorRight.transform.localPosition = doorRightInitialLocalPosition;
    }

    /// <summary>
    /// The default of 2 s is the normal opening. Entrance portals pass 0 so the doors jump open.
    /// </summary>
    void decorateEnabled(float animationDuration = 2f) {
        doorLeft.GetComponent<SpriteRenderer>().material = doorOpenedMaterial;
        doorRight.GetComponent<SpriteRenderer>().material = doorOpenedMaterial;

        foreach (var item in particleEffectsGO) {
            item.SetActive(true);
        }

        foreach (var item in doorFrame) {
            item.color = Color.white;
        }
        doorRight.color = Color.white;
        doorLeft.color = Color.white;

        // get door renderers bounds and apply some offset in order for animation to work; the
        // targets are taken from the rest positions, so opening again leaves the doors where they are.
        doorLeft.transform.DOLocalMoveX(doorLeftInitialLocalPosition.x - doorLeft.bounds.size.x * 1.1f, animationDuration).SetEase(Ease.Linear);
        doorRight.transform.DOLocalMoveX(doorRightInitialLocalPosition.x + doorRight.bounds.size.x * 1.1f, animationDuration).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Builds a child quad covering the sprite's bounds in the portal's local space. Its UVs come
    /// from the sprite's texture rect. The sprite texture is written into the shared material, so
    /// every renderer sharing it sees that texture.
    /// </summary>
    void createMeshRendererFromSprite(SpriteRenderer spriteRenderer) {
        GameObject myGameObject = GameObject.CreatePrimitive(PrimitiveType.Quad);
        myGameObject.name = "Mesh_" + spriteRenderer.sprite.name;
        myGameObject.transform.parent = transform;
        myGameObject.transform.localPosition = spriteRenderer.transform.localPosition;

        // MESH RENDERER //
        MeshRenderer meshRend = myGameObject.GetComponent<MeshRenderer>();
        meshRend.receiveShadows = false;
        meshRend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRend.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        meshRend.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        meshRend.sortingLayerID = spriteRenderer.sortingLayerID;
        meshRend.sortingOrder = spriteRenderer.sortingOrder;

        // MATERIALS SHARED //
        spriteRenderer.sharedMaterial.mainTexture = spriteRenderer.sprite.texture;
        meshRend.material = spriteRenderer.sharedMaterial;


        //// CENTRATION RELATIVE TO THE QUAD ////
        Vector3 bottomLeft = transform.InverseTransformPoint(spriteRenderer.bounds.center)
            - new Vector3(spriteRenderer.bounds.extents.x, spriteRenderer.bounds.extents.y, 0);
        Vector3 size = new Vector3(spriteRenderer.bounds.size.x, spriteRenderer.bounds.size.y, 0);

        ///// VERTICES /////
        Vector3[] vertices = new Vector3[]{
            bottomLeft, //bottomLeft
            bottomLeft + new Vector3(0, size.y, 0),//topLeft
            bottomLeft + size, //topRright
            bottomLeft + new Vector3(size.x, 0, 0) //bottomRight
        };

        // ASSIGN MESH //
        MeshFilter meshFilter = myGameObject.gameObject.GetComponent<MeshFilter>();
        meshFilter.mesh.vertices = vertices;

        // Two triangles, 0-1-2 and 2-3-0, over the bottom-left, top-left, top-right and
        // bottom-right corners.
        int[] triangles = new int[6] { 0, 1, 2, 2, 3, 0 };
        meshFilter.mesh.triangles = triangles;

        Vector2[] uv = new Vector2[4];
        var spriteRect = spriteRenderer.sprite.textureRect;
        var textureWidth = spriteRenderer.sprite.texture.width;
        var textureHeight = spriteRenderer.sprite.texture.height;
        // Pixel coordinates are divided by the texture size. For example, xMin 64 and width 32 on
        // a 256-wide texture give u from 0.25 to 0.375.
        uv[0] = new Vector3(0 + (spriteRect.xMin / textureWidth), 0 + (spriteRect.yMin / textureHeight));
        uv[1] = new Vector3(0 + (spriteRect.xMin / textureWidth), 0 + ((spriteRect.yMin + spriteRect.height) / textureHeight));
        uv[2] = new Vector3(0 + ((spriteRect.xMin + spriteRect.width) / textureWidth), 0 + ((spriteRect.yMin + spriteRect.height) / textureHeight));
        uv[3] = new Vector3(0 + ((spriteRect.xMin + spriteRect.width) / textureWidth), 0 + (spriteRect.yMin / textureHeight));

        meshFilter.mesh.uv = uv;
    }
}
