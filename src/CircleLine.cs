/*
 * Draws a circle outline through a LineRenderer on a hidden child object that Awake creates,
 * parents and configures from the serialized fields. The circle lies in the XZ plane, is turned by
 * rotation and centred on the child's world position, and its points are stored in world space.
 * Start draws it once; setters push new values to the renderer, and the ones that change shape or
 * position also redraw it. With followGameObject set, LateUpdate redraws every frame so the circle
 * moves with the object.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class CircleLine : MonoBehaviour
{

    [SerializeField]
    // 半徑
    private float radius = 5f;

    [SerializeField, Range(3, 1024)]
    // 邊數
    private int edgeCount = 36;

    [SerializeField]
    // 線寬
    private float lineWidth = 0.2f;

    [SerializeField, ColorUsage(true)]
    // 線色
    private Color color = Color.white;

    [SerializeField]
    private Vector3 offsetPosition;

    [SerializeField]
    private Vector3 rotation;

    public bool followGameObject;

    [SerializeField]
    // 線材質
    private Material material;

    // 相連的折線組件
    private LineRenderer lineRenderer;

    /// <summary>
    /// Degrees between neighbouring points, 360 / edgeCount; UpdateProperty and SetStyle set it,
    /// and DrawLine reads it.
    /// </summary>
    private float unitAngle;

    private void Awake()
    {
        // 生成一個子物體用作折線組件
        var lineObject = new GameObject();
        lineObject.hideFlags = HideFlags.HideInHierarchy;
        // Passing false keeps the child's local transform at identity, so its world position
        // starts out as the parent's.
        lineObject.transform.SetParent(this.gameObject.transform, false);
        lineObject.layer = this.gameObject.layer;


        this.lineRenderer = lineObject.AddComponent<LineRenderer>();

        this.SetMaterial(this.material);

        lineRenderer.hideFlags = HideFlags.HideInInspector;
        // Points are written in world space, so DrawLine must add the child's world position
        // itself, and the drawn circle stays put when the object moves unless it is redrawn.
        lineRenderer.useWorldSpace = true;
        lineRenderer.useLightProbes = false;
        lineRenderer.receiveShadows = false;

        // The vertex count and unitAngle are set here, before Start calls DrawLine, which fills
        // exactly edgeCount + 1 positions.
        this.UpdateProperty();
    }

    private void Start()
    {
        this.DrawLine();
    }

    private void OnEnable()
    {
        this.lineRenderer.enabled = true;
    }

    private void OnDisable()
    {
        this.lineRenderer.enabled = false;
    }

    private void OnDestroy()
    {
        Destroy(this.lineRenderer.gameObject);
    }

    /// <summary>
    /// 獲取半徑
    /// </summary>
    /// <returns>半徑</returns>
    public float GetRadius()
    {
        return this.radius;
    }

    /// <summary>
    /// 設置線寬
    /// </summary>
    /// <param name="width"></param>
    public void SetWidth(float width)
    {
        this.lineWidth = width;
        this.lineRenderer.SetWidth(this.lineWidth, this.lineWidth);
    }

    public void SetColor(Color color)
    {
        this.color = color;
        lineRenderer.SetColors(color, color);
    }

    /// <summary>
    /// 設置樣式
    /// </summary>
    /// <param name="radius">半徑</param>
    /// <param name="edgeCount">邊數</param>
    public void SetStyle(float radius, int edgeCount)
    {
        this.radius = radius;
        this.edgeCount = edgeCount;
        // The count must be updated before DrawLine, which writes indices 0 to edgeCount.
        this.lineRenderer.SetVertexCount(edgeCount + 1);
        this.unitAngle = 360f / edgeCount;

        this.DrawLine();
    }

    public void SetMaterial(Material material)
    {
        this.material = material;
        this.lineRenderer.material = material;
    }

    public void SetOffestPosition(Vector3 position)
    {
        this.offsetPosition = position;
        // The child's local position carries the offset, and because points are in world space the
        // circle is redrawn to pick it up.
        this.lineRenderer.gameObject.transform.localPosition = position;
        this.DrawLine();
    }

    /// <summary>
    /// 更新屬性
    /// </summary>
    private void UpdateProperty()
    {
        this.lineRenderer.material = this.material;

        this.lineRenderer.SetColors(this.color, this.color);

        this.lineRenderer.SetWidth(this.lineWidth, this.lineWidth);

        this.lineRenderer.SetVertexCount(this.edgeCount + 1);

        this.lineRenderer.gameObject.transform.localPosition = this.offsetPosition;

        this.unitAngle = 360f / this.edgeCount;
    }

    // 繪製折線
    public void DrawLine()
    {
        float tempAngle = 0;
        // One extra point closes the loop: with edgeCount 36, unitAngle is 10 and the points run
        // from 0 to 360 degrees, so the last one repeats the first.
        for (int i = 0, count = this.edgeCount + 1; i < count; i++)
        {

            // 當前的度
            tempAngle = this.unitAngle * i * Mathf.Deg2Rad;
            // 對應的x軸長度
            float x = this.radius * Mathf.Cos(tempAngle);

            // 對應的y軸長度
            float y = this.radius * Mathf.Sin(tempAngle);

            var position = Quaternion.Euler(this.rotation) * new Vector3(x, 0, y);
            // Adds the child's world position, which is offsetPosition taken through the parent's
            // transform.
            position += lineRenderer.gameObject.transform.position;
            // 設置折線中的點
            this.lineRenderer.SetPosition(i, position);
        }
    }

    private void LateUpdate()
    {
        if (this.followGameObject)
        {
            this.DrawLine();
        }
    }
}
