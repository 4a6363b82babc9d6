/*
 * Component for one block sprite on the board. LoadBlockData binds the block's BlockData and, for
 * red blocks, picks a sprite by the category's color index. Placement starts at the block's
 * left-top cell and shifts by a per-type offset to the block's center; the same offsets in world
 * units let drag code find the left-top cell from a block's position. In editor mode a selected
 * block gets a GL outline, and DelayShow plays a hidden-then-pop-in entrance.
 */
using UnityEngine;
using System.Collections;

public class Block : MonoBehaviour
{
    [HideInInspector]
    public DataOfBoard.BlockData mBlockData = null;
    [HideInInspector]
    public bool mSelected = false;

    /// <summary>
    /// These fields are shared by every block. Each holds one board cell's size, the first in the
    /// parent's local space and the second in world space.
    /// </summary>
    [HideInInspector]
    public static float mBlockLocalUnitSize = 1f;
    public static float mBlockWorldUnitSize = 1f;
    SpriteRenderer mSprRenderer;
    public Sprite[] m_SpritesForRed;
    // Use this for initialization
    void Start()
    {
        BoxCollider boxCollider = GetComponent<BoxCollider>();
        boxCollider.size *= 0.95f;
    }
    public void LoadBlockData(DataOfBoard.BlockData data)
    {
        // Only the reference is stored, so a block made by Clone shares this BlockData with its
        // source.
        mBlockData = data;
        if (mSprRenderer == null)
        {
            mSprRenderer = GetComponent<SpriteRenderer>();
        }
        // Any failure in the color-index lookup, or an index past the array, falls back to sprite
        // 0. Non-red blocks keep the prefab's sprite.
        if (mBlockData.IsRed)
        {
            try
            {
                int spriteIndex = Board.GetRedBlockColorIndex(GameLogic.mCurLevelData.mPack.mCategory.mCategoryID);
                mSprRenderer.sprite = m_SpritesForRed[spriteIndex];
            }
            catch
            {
                mSprRenderer.sprite = m_SpritesForRed[0];
            }
        }
    }

    Material mDrawBoxMat;
    void OnRenderObject()
    {
        if (!GlobalData.sIsEditorMode)
        {
            return;
        }
        if (!mSelected)
        {
            return;
        }

        if (mSprRenderer == null)
        {
            mSprRenderer = GetComponent<SpriteRenderer>();
        }

        // Bounds corners are converted to viewport space (0..1), which matches GL.LoadOrtho below.
        // The z value is dropped because the outline is flat.
        Vector3 bmin = Camera.main.WorldToViewportPoint(mSprRenderer.bounds.min);
        bmin.z = 0f;
        Vector3 bmax = Camera.main.WorldToViewportPoint(mSprRenderer.bounds.max);
        bmax.z = 0f;
        // The outline sits outside the sprite on every edge by 1% of its shorter viewport side.
        float borderWidth = Mathf.Min(bmax.x - bmin.x, bmax.y - bmin.y) * 0.01f;
        bmin.x -= borderWidth;
        bmin.y -= borderWidth;
        bmax.x += borderWidth;
        bmax.y += borderWidth;

        if (!mDrawBoxMat)
        {
            var shader = Shader.Find("Hidden/Internal-Colored");
            mDrawBoxMat = new Material(shader);

            mDrawBoxMat.hideFlags = HideFlags.HideAndDontSave;
            // Blending one-minus-destination over zero inverts the pixels under the line, so it
            // shows on any color. No culling, no depth write and an always-pass depth test draw it
            // over everything.
            mDrawBoxMat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusDstColor);
            mDrawBoxMat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
            mDrawBoxMat.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
            mDrawBoxMat.SetInt("_ZWrite", 0);
            mDrawBoxMat.SetInt("_ZTest", (int)UnityEngine.Rendering.CompareFunction.Always);
        }

        GL.PushMatrix();
        GL.LoadOrtho();

        mDrawBoxMat.SetPass(0);
        // Four segments, each a pair of vertices, trace the left, top, right and bottom edges.
        GL.Begin(GL.LINES);
        GL.Vertex3(bmin.x, bmin.y, 0f);
        GL.Vertex3(bmin.x, bmax.y, 0f);

        GL.Vertex3(bmin.x, bmax.y, 0f);
        GL.Vertex3(bmax.x, bmax.y, 0f);

        GL.Vertex3(bmax.x, bmax.y, 0f);
        GL.Vertex3(bmax.x, bmin.y, 0f);

        GL.Vertex3(bmax.x, bmin.y, 0f);
        GL.Vertex3(bmin.x, bmin.y, 0f);
        GL.End();

        GL.PopMatrix();
    }

    /// <summary>
    /// Builds a fresh prefab of the same type under the same parent, with the same local scale and
    /// position. Returns null when no prefab is found.
    /// </summary>
    public Block Clone()
    {
        GameObject prefab = GetBlockPrefab(mBlockData.mType);
        if (prefab == null)
        {
            Debug.LogError("Board.CreateBlockItem: prefab not found! ");
            return null;
        }
        GameObject cloneObj = GameObject.Instantiate<GameObject>(prefab);
        cloneObj.name = "Clone_Block_" + mBlockData.BlockID;

        Block cloneBlock = cloneObj.GetComponent<Block>();
        cloneBlock.LoadBlockData(mBlockData);

        cloneObj.transform.parent = transform.parent;
        cloneObj.transform.localScale = transform.localScale;
        cloneObj.transform.localPosition = transform.localPosition;

        return cloneBlock;
    }

	public static GameObject GetBlockPrefab(GlobalDefine.EBlockType type)
	{
		string prefabName = "";
		switch (type)
		{
			case GlobalDefine.EBlockType.H_2: prefabName = "H_2"; break;
			case GlobalDefine.EBlockType.H_3: prefabName = "H_3"; break;
			case GlobalDefine.EBlockType.H_4: prefabName = "H_4"; break;
			case GlobalDefine.EBlockType.V_2: prefabName = "V_2"; break;
			case GlobalDefine.EBlockType.V_3: prefabName = "V_3"; break;
			case GlobalDefine.EBlockType.V_4: prefabName = "V_4"; break;
			case GlobalDefine.EBlockType.SQ_2: prefabName = "SQ_2"; break;
		}
		// An unmapped type is only logged, and the lookup below still runs with the empty name.
		if(prefabName == "")
		{
			Debug.LogError("No block prefab named for type:" + type.ToString());
		}
		GameObject prefab = (GameObject)H.GetResource(prefabName, "Prefabs/Blocks");
		if (prefab == null)
		{
			Debug.LogError("No block prefab named:" + prefabName);
		}
		return prefab;
    }
    
    public Vector3 CalculateBlockLocalPosition()
    {
        Vector3 blockLocalPos = Vector3.zero;
        
        DataOfBoard.CellData blockLeftTopCell = mBlockData.GetLeftTopCell();

        // These are cell centers: columns grow to the right and rows grow downward, hence the
        // negated y. Subtracting the per-type offset moves to the block's center. Example: an H_3
        // with left-top cell at row 1, column 2 and unit 1 gives (2.5, -1.5) minus (-1, 0), which
        // is (3.5, -1.5), the middle of columns 2 to 4.
        blockLocalPos.x = (0.5f + blockLeftTopCell.mCol) * mBlockLocalUnitSize;

        blockLocalPos.y = -(0.5f + blockLeftTopCell.mRow) * mBlockLocalUnitSize;

        blockLocalPos -= GetLeftTopCellLocalPositionDelta();

        blockLocalPos.z = -0.03f;

        return blockLocalPos;
    }

    public void RefreshBlockPosition()
    {
        transform.localPosition = CalculateBlockLocalPosition();
    }

    /// <summary>
    /// Returns the offset from a block's center to its left-top cell's center in local units, which
    /// is half the extra length on each axis. For example, H_4 spans 4 cells, so its left-top cell
    /// is 1.5 units left of center. Types not listed give zero.
    /// </summary>
    public Vector3 GetLeftTopCellLocalPositionDelta()
    {
        Vector3 delta = Vector3.zero;
        switch (mBlockData.mType)
        {
            case GlobalDefine.EBlockType.H_2: delta.x -= 0.5f * mBlockLocalUnitSize; break;
            case GlobalDefine.EBlockType.H_3: delta.x -= 1f * mBlockLocalUnitSize; break;
            case GlobalDefine.EBlockType.H_4: delta.x -= 1.5f * mBlockLocalUnitSize; break;
            case GlobalDefine.EBlockType.V_2: delta.y += 0.5f * mBlockLocalUnitSize; break;
            case GlobalDefine.EBlockType.V_3: delta.y += 1f * mBlockLocalUnitSize; break;
            case GlobalDefine.EBlockType.V_4: delta.y += 1.5f * mBlockLocalUnitSize; break;
            case GlobalDefine.EBlockType.SQ_2:
                {
                    delta.x -= 0.5f * mBlockLocalUnitSize;
                    delta.y += 0.5f * mBlockLocalUnitSize;
                }
                break;
        }
        return delta;
    }

    /// <summary>
    /// These are the same offsets in world units. BlockDragInfo adds this to a held block's world
    /// position to find its left-top cell.
    /// </summary>
    public Vector3 GetLeftTopCellWorldPositionDelta()
    {
        Vector3 delta = Vector3.zero;
        switch (mBlockData.mType)
        {
            case GlobalDefine.EBlockType.H_2: delta.x -= 0.5f * mBlockWorldUnitSize; break;
            case GlobalDefine.EBlockType.H_3: delta.x -= 1f * mBlockWorldUnitSize; break;
            case GlobalDefine.EBlockType.H_4: delta.x -= 1.5f * mBlockWorldUnitSize; break;
            case GlobalDefine.EBlockType.V_2: delta.y += 0.5f * mBlockWorldUnitSize; break;
            case GlobalDefine.EBlockType.V_3: delta.y += 1f * mBlockWorldUnitSize; break;
            case GlobalDefine.EBlockType.V_4: delta.y += 1.5f * mBlockWorldUnitSize; break;
            case GlobalDefine.EBlockType.SQ_2:
                {
                    delta.x -= 0.5f * mBlockWorldUnitSize;
                    delta.y += 0.5f * mBlockWorldUnitSize;
                }
                break;
        }
        return delta;
    }

    public void DelayShow(float delayTime)
    {
        StartCoroutine(_DelayShowProcess(delayTime));
    }

    /// <summary>
    /// Red blocks return at once and stay visible. Others stay hidden for delayTime, jump to 1.8x
    /// scale, shrink at 5 units per second to 0.9x and grow back to 1x. Starting from scale 1, that
    /// takes about 0.18 s down and 0.02 s up. Only x drives the animation and y and z copy it, so a
    /// non-uniform scale stays uniform until the final restore.
    /// </summary>
    IEnumerator _DelayShowProcess(float delayTime)
    {
        if (mBlockData.IsRed)//no need to delay show
        {
            yield break;
        }

        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        renderer.enabled = false;
        yield return new WaitForSeconds(delayTime);
        renderer.enabled = true;

        Vector3 initScale = transform.localScale;
        Vector3 curScale = transform.localScale * 1.8f;
        transform.localScale = curScale;
        float scaleSpeed = 5.0f;
        Vector3 scaleTo = initScale * 0.9f;
        while (curScale.x > scaleTo.x)
        {
            curScale.x -= Time.deltaTime * scaleSpeed;
            curScale.y = curScale.x;
            curScale.z = curScale.x;
            if (curScale.x < scaleTo.x)
            {
                curScale = scaleTo;
            }
            transform.localScale = curScale;
            yield return null;
        }
        while (curScale.x < initScale.x)
        {
            curScale.x += Time.deltaTime * scaleSpeed;
            curScale.y = curScale.x;
            curScale.z = curScale.x;
            if (curScale.x > initScale.x)
            {
                curScale = initScale;
            }
            transform.localScale = curScale;
            yield return null;
        }
        transform.localScale = initScale;
    }
}
