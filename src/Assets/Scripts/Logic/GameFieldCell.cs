/*
 * Holds one grid cell's layout data and its runtime state. The layout data is its size, indices,
 * owning field, type, placed item and trigger ID; the runtime state is snake bodies on it, floor
 * use, sprite ID, item, mark and deco set. Reset returns the runtime state to its start values.
 */
using UnityEngine;

namespace Assets.Scripts.Logic
{
	public class GameFieldCell : MonoBehaviour
	{
		[SerializeField][HideInInspector] private int _width;
		[SerializeField][HideInInspector] private int _height;
		[SerializeField][HideInInspector] private int _i;
		[SerializeField][HideInInspector] private int _j;
		[SerializeField][HideInInspector] private GameField _gameField;
		/// <summary>
		/// When set, PostLdSnake ignores input while its current cell has a next cell.
		/// </summary>
		public GameFieldCell NextGameFieldCell;
		public GameFieldCellType CellType;
		[HideInInspector] public Item.ItemType PlacedItem;
		/// <summary>
		/// -1 is the default; Gate and GameField.Fire compare trigger IDs by equality.
		/// </summary>
		public int TriggerId = -1;

		[HideInInspector] public int NumberOfSnakeBodies;
		[HideInInspector] public bool FloorTaken;
		/// <summary>
		/// -1 is the value set by both Awake and Reset.
		/// </summary>
		[HideInInspector] public int SpriteId;
		[HideInInspector] public Item Item;
		[HideInInspector] public GameObject Mark;
		[HideInInspector] public SwitchableDecoSet SwitchableDecoSet;

		public int Width
		{
			get { return _width; }
			set { _width = value; }
		}

		public int Height
		{
			get { return _height; }
			set { _height = value; }
		}

		public int I
		{
			get { return _i; }
			set { _i = value; }
		}

		public int J
		{
			get { return _j; }
			set { _j = value; }
		}

		public GameField GameField
		{
			get { return _gameField; }
			set { _gameField = value; }
		}

		public void Reset()
		{
			NumberOfSnakeBodies = 0;
			FloorTaken = false;
			SpriteId = -1;
			if (Item != null)
			{
				// Reactivates the cell's item object so it is visible again after a reset.
				Item.gameObject.SetActive(true);
			}
		}

		private void Awake()
		{
			SpriteId = -1;
		}

		public enum GameFieldCellType
		{
			FreeSpace,
			Obstacle,
			Wall,
			NotAccessible
		}
	}
}
