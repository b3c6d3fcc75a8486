using UnityEngine;

/// <summary>
/// The work marker of a tile: one entry per kind of work under way there (road, corruption,
/// purification, siphoning, other), each showing the turns left, kept over the tile on screen.
/// </summary>
public class WorkProgressFollowTarget : MonoBehaviour
{
	public Transform target;
	public WorldTileData targetTile;
	public Camera gameCamera;
	public Camera uiCamera;

	/// <summary>
	/// One slot per WorkProgressEnum value; null where no such work is shown.
	/// </summary>
	public WorkProgressFollowTargetComponent[] workFollowTargets = new WorkProgressFollowTargetComponent[System.Enum.GetValues(typeof(WorkProgressEnum)).Length];

	/// <summary>
	/// Width of one entry in the row of entries.
	/// </summary>
	public float entrySpacing = 40f;

	private Transform mTrans;

	private void Awake()
	{
		mTrans = transform;
	}

	private void Start()
	{
		if (gameCamera == null && target != null) gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);

		if (uiCamera == null)
		{
			GameObject uiCameraGO = GameObject.FindGameObjectWithTag("UICamera");
			if (uiCameraGO != null)
			{
				uiCamera = uiCameraGO.GetComponent<Camera>();
			}
		}
	}

	/// <summary>
	/// Shows (or updates) the entry for this kind of work with the turns it still needs.
	/// </summary>
	public void AddWorkFollowTarget(WorldTileData tile, WorkProgressEnum type, int turns)
	{
		targetTile = tile;
		if (target == null && tile.tileGO != null)
		{
			target = tile.tileGO.gameObject.transform;
		}

		WorkProgressFollowTargetComponent entry = workFollowTargets[(int)type];
		if (entry == null)
		{
			entry = (WorkProgressFollowTargetComponent)Object.Instantiate(Singleton<WorldFeaturesManager>.Me.workProgressComponentTemplate);
			entry.transform.parent = transform;
			entry.transform.localScale = Vector3.one;
			if (entry.icon != null)
			{
				entry.icon.spriteName = type.ToString();
			}
			workFollowTargets[(int)type] = entry;
		}
		if (entry.turnCounter != null)
		{
			entry.turnCounter.text = turns.ToString();
		}

		ArrangeEntries();
	}

	/// <summary>
	/// Removes every entry.
	/// </summary>
	public void Clear()
	{
		for (int i = 0; i < workFollowTargets.Length; i++)
		{
			if (workFollowTargets[i] != null)
			{
				Object.Destroy(workFollowTargets[i].gameObject);
				workFollowTargets[i] = null;
			}
		}
	}

	/// <summary>
	/// Lays the shown entries out side by side, centred on the marker.
	/// </summary>
	private void ArrangeEntries()
	{
		int count = 0;
		for (int i = 0; i < workFollowTargets.Length; i++)
		{
			if (workFollowTargets[i] != null)
			{
				count++;
			}
		}
		float x = -(count - 1) * entrySpacing / 2f;
		for (int i = 0; i < workFollowTargets.Length; i++)
		{
			if (workFollowTargets[i] != null)
			{
				workFollowTargets[i].transform.localPosition = new Vector3(x, 0f, 0f);
				x += entrySpacing;
			}
		}
	}

	private void Update()
	{
		if (target == null || gameCamera == null || uiCamera == null)
		{
			return;
		}

		Vector3 pos = gameCamera.WorldToViewportPoint(target.position);
		mTrans.position = uiCamera.ViewportToWorldPoint(pos);
		pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;
	}
}
