/*
 * クワッドツリー用パーツ
 */
public class OBJECT_FOR_TREE<T> where T : class {
	/// <summary>
	/// The cell whose list currently holds this node; it is null while the node is unregistered.
	/// CCell.Push sets it and Remove clears it.
	/// </summary>
	public CCell<T> m_pCell = null;
	public T m_pObject = null;

	/// <summary>
	/// Links to neighbours in the cell's list, which CCell.Push keeps newest first.
	/// </summary>
	public OBJECT_FOR_TREE<T> m_spPre = null;
	public OBJECT_FOR_TREE<T> m_spNext = null;

	
	public OBJECT_FOR_TREE(T obj) {
		this.m_pObject = obj;
		this.m_pCell = null;
		this.m_spPre = null;
		this.m_spNext = null;
	}

	/// <summary>
	/// Returns false if the node is not in a cell. Otherwise the cell first moves its head past
	/// this node, then the neighbours are spliced together and every link is cleared so the node
	/// can be pushed again.
	/// </summary>
	public bool Remove() {
		if(this.m_pCell == null) return false;
		if(!this.m_pCell.OnRemove(this)) return false;

		if(this.m_spPre != null) {
			this.m_spPre.m_spNext = this.m_spNext;
		}
		if(this.m_spNext != null) {
			this.m_spNext.m_spPre = this.m_spPre;
		}
		this.m_spPre = null;
		this.m_spNext = null;
		this.m_pCell = null;

		return true;
	}
} // public class OBJECT_FOR_TREE<T>

/*
 * QuardTree本体
 */
public class QuadTree<T> where T : class {
	/// <summary>
	/// Init rejects Level &gt;= 9, so it reads m_iPow at index Level + 1 = 9 or less and never goes
	/// past the array.
	/// </summary>
	private static readonly int CLINER4TREEMANAGER_MAXLEVEL = 9;


	protected uint m_uiDim = 0;


	protected CCell<T>[] ppCellAry;
	protected float m_fW;
	protected float m_fH;

	protected float m_fLeft;            //左端
	protected float m_fTop;             //上端 

	protected float m_fUnit_W;
	protected float m_fUnit_H;

	protected uint m_dwCellNum;
	protected int m_uiLevel;
	protected uint m_lvAddNum;

	/// <summary>
	/// 空間IDを求める時に使う、4のm乗の結果＋１を返す。
	/// </summary>
	protected uint[] m_iPow = new uint[CLINER4TREEMANAGER_MAXLEVEL + 1];

	public QuadTree() {
		this.m_uiLevel = 0;
		this.m_fW = 0;
		this.m_fH = 0;
		this.m_fLeft = 0;
		this.m_fTop = 0;
		this.m_fUnit_W = 0;
		this.m_fUnit_H = 0;
		this.m_dwCellNum = 0;
		this.ppCellAry = null;

		this.m_uiDim = 0;


		// m_iPow[i] ends up holding 4^i, from 1 up to 262144 for i = 9.
		m_iPow[0] = 1;

		for (int i = 1; i < CLINER4TREEMANAGER_MAXLEVEL + 1; i++) {
			m_iPow[i] = (m_iPow[i - 1] * 4);
		}
	}


	/// <summary>
	/// ４進木の初期化
	/// </summary>
	/// <param name="level">最大レベル</param>
	/// <param name="left">空間の左座標</param>
	/// <param name="top">空間の上座標</param>
	/// <param name="right">空間の右座標</param>
	/// <param name="bottom">空間の下座標</param>
	/// <returns></returns>
	public bool Init(int Level, float left, float top, float right, float bottom) {
		if(Level >= CLINER4TREEMANAGER_MAXLEVEL) return false;

		// Counts the cells over all levels as (4^(Level+1) - 1) / 3. For example, Level 2 gives
		// (64 - 1) / 3 = 21: one root, 4 children and 16 leaves.
		this.m_dwCellNum = (m_iPow[Level + 1] - 1) / 3;

		this.ppCellAry = new CCell<T>[this.m_dwCellNum];
		this.m_fLeft = left;
		this.m_fTop = top;
		this.m_fW = right - left;
		this.m_fH = bottom - top;
		// Size of one deepest-level cell; each axis is split into 2^Level parts, so a width of 960
		// at Level 3 gives 120.
		this.m_fUnit_W = this.m_fW / (1 << Level);
		this.m_fUnit_H = this.m_fH / (1 << Level);

		this.m_uiLevel = Level;

		// Index of the first deepest-level cell; Level 2 gives (16 - 1) / 3 = 5.
		this.m_lvAddNum = (m_iPow[Level] - 1) / 3;

		return true;
	}

	/// <summary>
	/// An out-of-range index, including uint.MaxValue from GetMortonNumber, is dropped with false.
	/// A missing cell is created together with its missing ancestors before the push.
	/// </summary>
	protected bool regist_base(uint elem, OBJECT_FOR_TREE<T> oft) {
		if(elem < this.m_dwCellNum) {
			if(ppCellAry[elem] == null) {
				CreateNewCell(elem);
			}
			return ppCellAry[elem].Push(oft);
		}
		return false;
	}

	//左上座標(left,top)、右下座標(right,bottom)の矩形
	public uint Regist(float left, float top, float right, float bottom, OBJECT_FOR_TREE<T> oft) {
		uint Elem = GetMortonNumber(left, top, right, bottom);
		regist_base(Elem, oft);

		return Elem;
	}

	public uint Regist(float x, float z, OBJECT_FOR_TREE<T> oft) {
		// A point always lands in the deepest level: its local Morton code plus the offset of that
		// level.
		uint ret = GetPointElem(x, z) + m_lvAddNum;
		regist_base(ret, oft);

		return ret;
	}

	/// <summary>
	/// Walks from Elem up to the root with parent = (e - 1) &gt;&gt; 2 (for example 7 → 1 → 0) and
	/// adds the objects of each existing ancestor. It then adds Elem's own subtree through
	/// GetCollisionList2. If Elem's cell does not exist it returns 0, yet the ancestor objects stay
	/// in collst.
	/// </summary>
	public int GetAllCollisionList2(uint Elem, System.Collections.Generic.List<T> collst)
	{
		uint eNum = Elem;

		while(eNum > 0)
		{
			eNum = (eNum-1) >> 2;
			if(ppCellAry[eNum] != null)
			{
				OBJECT_FOR_TREE<T> pOFT = ppCellAry[eNum].GetFirstObj();
				while(pOFT != null)
				{
					collst.Add(pOFT.m_pObject);
					pOFT = pOFT.m_spNext;
				}
			}
		}
		if(ppCellAry[Elem] == null)
		{
			return 0;
		}
		GetCollisionList2(Elem, collst);
		return collst.Count;
	}

	/// <summary>
	/// Requires ppCellAry[Elem] to be non-null. The children sit at 4*Elem + 1 through 4*Elem + 4,
	/// and only existing ones are recursed into.
	/// </summary>
	public bool GetCollisionList2(uint Elem, System.Collections.Generic.List<T> collst) {
		OBJECT_FOR_TREE<T> pOFT = this.ppCellAry[Elem].GetFirstObj();
		while(pOFT != null) {
			collst.Add(pOFT.m_pObject);
			pOFT = pOFT.m_spNext;
		}

		for(uint i =0 ; i< 4 ; ++i) {
			uint nextElem = (Elem<<2) + 1 + i;
			if((nextElem < this.m_dwCellNum) && (this.ppCellAry[nextElem] != null)) {
				GetCollisionList2(nextElem, collst);
			}
		}
		return true;
	}


	/// <summary>
	/// Creates the cell and each missing ancestor, stopping at the first one that exists. For Elem
	/// 0, (0 - 1) wraps to uint.MaxValue and &gt;&gt; 2 gives 1073741823, which is past
	/// m_dwCellNum, so the loop ends.
	/// </summary>
	protected bool CreateNewCell(uint Elem) {
		while(this.ppCellAry[Elem] == null) {
			this.ppCellAry[Elem] = new CCell<T>();
			Elem = (Elem - 1) >> 2;
			
			if(Elem >= m_dwCellNum) {
				break;
			}
		}

		return true;
	}

	/// <summary>
	/// 空間IDの計算
	/// </summary>
	/// <param name="left">類兆体の左座標</param>
	/// <param name="top">類兆体の上座標</param>
	/// <param name="right">類兆体の右座標</param>
	/// <param name="bottom">類兆体の下座標</param>
	/// <returns>結果の空間ID</returns>
	public uint GetMortonNumber(float left, float top, float right, float bottom) {
		uint LT = GetPointElem(left, top);
		uint RB = GetPointElem(right, bottom);

		// Bits set in the XOR show where the two corners' cells differ. The highest differing
		// 2-bit pair gives how many levels up from the deepest the box must be stored.
		uint XORElem = RB ^ LT;

		int Level = 0;
		for(int i=0; i<m_uiLevel; ++i) {
			uint Check = (XORElem>>(i*2)) & 0x00000003;
			if(Check != 0) {
				Level = i+1;
			}
		}

		// Example with m_uiLevel 2: corners in cells 0 and 3 give XOR 3, so Level = 1. Ret = 3 >>
		// 2 = 0, the offset is (4 - 1) / 3 = 1, and the result is cell 1, the first level-1
		// quadrant.
		uint Ret = (RB>>(Level*2));
		uint levelOffset = ((m_iPow[m_uiLevel - Level]-1)/3);
		Ret = Ret + levelOffset;

		// A result equal to m_dwCellNum passes this check, but regist_base still rejects it.
		if(Ret > m_dwCellNum) {
			return uint.MaxValue;
		}

		return Ret;
	}

	public uint GetMortonNumber(float x, float z) {
		return GetPointElem(x, z) + m_lvAddNum;
	}

	/// <summary>
	/// Spreads the low 16 bits so bit k moves to bit 2k; for example 3 (0b11) becomes 5 (0b101).
	/// </summary>
	protected uint BitSeparate32(uint n) {
		n = (n | (n << 8)) & 0x00ff00ff;
		n = (n | (n << 4)) & 0x0f0f0f0f;
		n = (n | (n << 2)) & 0x33333333;

		return (n | (n << 1)) & 0x55555555;
	}

	/// <summary>
	/// Puts x in the even bits and y in the odd bits; x = 1, y = 1 gives 3. The ushort cast keeps
	/// only the low 8 bits of each coordinate, which covers the 256 cells per axis at level 8.
	/// </summary>
	protected ushort Get2DMortonNumber(ushort x, ushort y) {
		return (ushort)(BitSeparate32(x) | (BitSeparate32(y) << 1));
	}

	protected uint GetPointElem(float pos_x, float pos_y) {
		// Turns a position into a grid column and row by subtracting the space origin and dividing
		// by the unit size, with truncation; x = 250, left 0, unit 120 gives column 2.
		return Get2DMortonNumber((ushort)((pos_x - this.m_fLeft) / this.m_fUnit_W), (ushort)((pos_y - this.m_fTop) / this.m_fUnit_H));
	}

} // public class QuadTree<T>

public class CCell<T> where T : class {
	/// <summary>
	/// Head of the list, which is the most recently pushed node.
	/// </summary>
	protected OBJECT_FOR_TREE<T> m_spLatest;
	public CCell() {
		this.m_spLatest = null;
	}

	~CCell() {
		if(this.m_spLatest != null) {
			this.ResetLink(this.m_spLatest);
		}
	}

	public void ResetLink(OBJECT_FOR_TREE<T> spOFT) {
		if(spOFT.m_spNext != null) {
			this.ResetLink(spOFT.m_spNext);
		}
		spOFT = null;
	}

	/// <summary>
	/// Rejects null and a second push into the same cell. The new node becomes the head: its next
	/// is the old head, and the old head's prev points back to it.
	/// </summary>
	public bool Push(OBJECT_FOR_TREE<T> spOFT) {
		if(spOFT == null) return false;
		if(spOFT.m_pCell == this) return false;

		if(this.m_spLatest == null) {
			this.m_spLatest = spOFT;
		} else {
			spOFT.m_spNext = this.m_spLatest;
			this.m_spLatest.m_spPre = spOFT;
			this.m_spLatest = spOFT;
		}
		spOFT.m_pCell = this;

		return true;
	}

	public OBJECT_FOR_TREE<T> GetFirstObj() {
		return this.m_spLatest;
	}

	/// <summary>
	/// Only advances the head when the removed node is the head; splicing the neighbours is left to
	/// OBJECT_FOR_TREE.Remove. It returns true in every case.
	/// </summary>
	public bool OnRemove(OBJECT_FOR_TREE<T> pRemoveObj) {
		if(this.m_spLatest == pRemoveObj) {     //もし、最新オブジェクトが解除オブジェクトなら 
			if(this.m_spLatest != null){
				this.m_spLatest = this.m_spLatest.m_spNext;
			}
		}

		return true;
	}
} // public class CCell<T>
