/*
 * Base tank component that casts a row of short 2D rays from one side of its box collider each
 * frame to detect obstacles ahead. Ray origins come from the collider bounds shrunk by skinWidth
 * and are spaced evenly by rayCount, and direction picks the side. Results go out through the
 * OnHitCollisionMask and OnNotHitCollisionMask delegates, so whoever sets them decides how to
 * react. It also holds shared tank settings and empty virtual hooks for tier upgrades and bonuses.
 */
using UnityEngine;
using Rooster;

[RequireComponent(typeof(BoxCollider2D))]
public class RayCastController : MonoBase {

    /// <summary>
    /// Inset applied to each side of the bounds before placing ray origins, so rays start just
    /// inside the collider rather than on its edge.
    /// </summary>
    public float skinWidth = .015f;
    /// <summary>
    /// Must be at least 2, because CalculateRaySpacing divides by rayCount - 1.
    /// </summary>
    public int rayCount = 4;
    public float rayLength = 0.05f;
    public LayerMask collisionMask;

    [HideInInspector]
    public float horizontalRaySpacing;
    [HideInInspector]
    public float verticalRaySpacing;

    [HideInInspector]
    public BoxCollider2D collider;
    public RaycastOrigins raycastOrigins;

    /// <summary>
    /// 0 casts left from the left side, 1 right from the right side, 2 up from the top, 3 down from
    /// the bottom; any other value casts nothing.
    /// </summary>
    [HideInInspector]
    public int direction;

    /// <summary>
    /// Invoked once per ray that hits, so several hits in one frame call it several times.
    /// </summary>
    public System.Action OnHitCollisionMask;
    /// <summary>
    /// Invoked only when all rayCount rays miss in the same frame.
    /// </summary>
    public System.Action OnNotHitCollisionMask;
    /// <summary>
    /// Runs at the start of every Update, before the rays are cast.
    /// </summary>
    public System.Action OnUpdate;

    [HideInInspector]
    public Transform trans;
    [HideInInspector]
    public tk2dSpriteAnimator anim;

    [Header("Cấu hình tank chung")]
    public string prefixAnim;
	public float bulletSpeed;
	public int power;
    public int HP;
    public float tankSpeed;
    public TierTank tierTank;

    /// <summary>
    /// Always 1; left and down directions come from negating it.
    /// </summary>
    private float directionRay = 1f;
    private bool isNotHit = true;
    public struct RaycastOrigins {
        public Vector2 topLeft, topRight;
        public Vector2 bottomLeft, bottomRight;
    }

    /// <summary>
    /// Caches the collider, animator and transform; subclasses that override Awake must call base
    /// to keep these set.
    /// </summary>
    public virtual void Awake()
    {
        collider = GetComponent<BoxCollider2D>();
        anim = GetComponent<tk2dSpriteAnimator>();
        trans = transform;
    }

    /// <summary>
    /// Spacing is computed once from the collider's size at Start, so later size changes are not
    /// picked up.
    /// </summary>
    public virtual void Start()
    {
        CalculateRaySpacing();
    }

    Vector2 bLeft;
    Vector2 bRight;
    Vector2 tLeft;
    Vector2 tRight;
    public void UpdateRaycastOrigins()
    {
        Bounds bounds = collider.bounds;
        // Expanding by -2 × skinWidth shrinks each side by skinWidth; with the default 0.015, a
        // box 1 unit wide becomes 0.97 wide.
        bounds.Expand(skinWidth * -2);

        bLeft.x = bounds.min.x;
        bLeft.y = bounds.min.y;
        raycastOrigins.bottomLeft = bLeft;

        bRight.x = bounds.max.x;
        bRight.y = bounds.min.y;
        raycastOrigins.bottomRight = bRight;

        tLeft.x = bounds.min.x;
        tLeft.y = bounds.max.y;
        raycastOrigins.topLeft = tLeft;

        tRight.x = bounds.max.x;
        tRight.y = bounds.max.y;

        raycastOrigins.topRight = tRight;
    }

    public void CalculateRaySpacing()
    {
        Bounds bounds = collider.bounds;
        bounds.Expand(skinWidth * -2);

        // Spacing splits the inset size into rayCount - 1 gaps so the first and last rays sit on
        // the corners; a box 0.97 tall with 4 rays gives about 0.323.
        horizontalRaySpacing = bounds.size.y / (rayCount - 1);
        verticalRaySpacing = bounds.size.x / (rayCount - 1);
    }

    public virtual void UpgradeTierTank()
    {
        
    }

    public virtual void EatBonus(Bonus bonus)
    {
        
    }

    public virtual void Update()
    {
        if(OnUpdate != null)
            OnUpdate();

        UpdateRaycastOrigins();

        // Counts misses this frame; it reaches rayCount only when every ray misses, because a hit
        // never lowers it.
        int indexNotHitCollisionMaskCount = 0;
        for (int i = 0; i < rayCount; i ++) {
            if (direction == 0){
                Vector2 rayOrigin = raycastOrigins.bottomLeft;


                // Left-side rays step upward from the bottom-left corner by horizontalRaySpacing.
                rayOrigin += Vector2.up * (horizontalRaySpacing * i);
                RaycastHit2D hit = Physics2D.Raycast (rayOrigin, Vector2.right * -directionRay, rayLength, collisionMask);

                Debug.DrawRay(rayOrigin, Vector2.right * -directionRay * rayLength, Color.red);

                if(hit && hit.collider != null) {
                    if (OnHitCollisionMask != null)
                    {
                        OnHitCollisionMask();
                    }
                }else {
                    if(OnNotHitCollisionMask != null){
                        indexNotHitCollisionMaskCount++;
                        if(indexNotHitCollisionMaskCount == rayCount)
                        {
                            indexNotHitCollisionMaskCount = 0;
                            OnNotHitCollisionMask();
                        }
                    }
                }
            }
            else if (direction == 1){
                Vector2 rayOrigin = raycastOrigins.bottomRight;
                
                rayOrigin += Vector2.up * (horizontalRaySpacing * i);
                RaycastHit2D hit = Physics2D.Raycast (rayOrigin, Vector2.right * directionRay, rayLength, collisionMask);
                Debug.DrawRay(rayOrigin, Vector2.right * directionRay * rayLength, Color.red);
                if(hit && hit.collider != null) {
                    if (OnHitCollisionMask != null){
                        OnHitCollisionMask();
                    }
                }else{
                    if(OnNotHitCollisionMask != null){
                        indexNotHitCollisionMaskCount++;
                        if(indexNotHitCollisionMaskCount == rayCount)
                        {
                            indexNotHitCollisionMaskCount = 0;
                            OnNotHitCollisionMask();
                        }
                    }
                }
            }else if (direction == 2){
                Vector2 rayOrigin = raycastOrigins.topLeft;
                
                rayOrigin += Vector2.right * (verticalRaySpacing * i);
                RaycastHit2D hit = Physics2D.Raycast (rayOrigin, Vector2.up * directionRay, rayLength, collisionMask);
                Debug.DrawRay(rayOrigin, Vector2.up * directionRay * rayLength, Color.red);
                if(hit && hit.collider != null) {
                    if (OnHitCollisionMask != null)
                    {
                        OnHitCollisionMask();
                    }
                }else{
                    if(OnNotHitCollisionMask != null){
                        indexNotHitCollisionMaskCount++;
                        if(indexNotHitCollisionMaskCount == rayCount)
                        {
                            indexNotHitCollisionMaskCount = 0;
                            OnNotHitCollisionMask();
                        }
                    }
                }
            }else if (direction == 3){
                // Downward rays start at the bottom-left corner and step right along the bottom
                // edge.
                Vector2 rayOrigin = raycastOrigins.bottomLeft;
                
                rayOrigin += Vector2.right * (verticalRaySpacing * i);
                RaycastHit2D hit = Physics2D.Raycast (rayOrigin, Vector2.up * -directionRay, rayLength, collisionMask);
                Debug.DrawRay(rayOrigin, Vector2.up * -directionRay * rayLength, Color.red);
                if(hit && hit.collider != null) {
                    if (OnHitCollisionMask != null)
                    {
                        OnHitCollisionMask();
                    }
                }else{
                    if(OnNotHitCollisionMask != null){
                        indexNotHitCollisionMaskCount++;
                        if(indexNotHitCollisionMaskCount == rayCount)
                        {
                            indexNotHitCollisionMaskCount = 0;
                            OnNotHitCollisionMask();
                        }
                    }
                }
            }
        }
    }
}
