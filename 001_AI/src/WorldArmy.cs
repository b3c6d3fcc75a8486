/*
 * Shows one army on the world map and keeps its model in step with its WorldArmyData. Setting Data
 * links the data back to this component. Setting DisplayChild finds the model's "Spawn" child and
 * takes its animation controller and renderers from it. Both must be set before Start and Update
 * run, since those methods use them. Each frame, Update plays the walk or fly cycle and copies the
 * display position and rotation while the army moves, then falls back to idle. Hover, selection
 * and constant outlines are drawn by adding one faction outline material to the model's renderers
 * after removing the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldArmy : MonoBehaviour
{
	public ArmySelectionProjector selectionProjector;
	
	private WorldArmyData data;
	private GameObject displayChild;
	private GameObject civilianDisplayChild;
	private bool isHover;
	public GameObject selectionMarker;
	public UnitAnimationControler uac;
    public UnitAnimationControler civilianUAC;

    private UnitRenderers ur;
    /// <summary>
    /// Counts frames spent moving since the last switch to idle; walk and idle cross-fades happen
    /// only once it is above 1.
    /// </summary>
    private int tmp;
	
	public WorldArmyData Data
	{
		get
		{
			return this.data;
		}
		set
		{
			// Links the data back to this component.
			this.data = value;
			this.data.armyGO = this;
		}
	}
	
	public GameObject DisplayChild
	{
		get
		{
			return this.displayChild;
		}
		set
		{
			this.displayChild = value;
			// Throws if the model has no "Spawn" child carrying a UnitAnimationControler. ur may
			// stay null, and the outline code then falls back to Spawn's direct children.
			this.uac = displayChild.transform.FindChild("Spawn").GetComponent<UnitAnimationControler>();
            uac.SetSpeed(displayChild.GetComponent<UnitSpeedInfo>());
            this.ur = this.uac.GetComponent<UnitRenderers>();
		}
	}

    public GameObject CivilianDisplayChild
    {
        get
        {
            return this.civilianDisplayChild;
        }
        set
        {
            civilianDisplayChild = value;
            this.civilianUAC = civilianDisplayChild.transform.FindChild("Spawn").GetComponent<UnitAnimationControler>();
            civilianUAC.SetSpeed(civilianDisplayChild.GetComponent<UnitSpeedInfo>());
        }
    }
	
	public bool IsHover
	{
		get
		{
			return this.isHover;
		}
		set
		{
			// Leaving hover restores the selected or constant outline, depending on
			// data.IsSelected. Entering hover shows the hover outline, and setting the same value
			// again changes nothing.
			if (this.isHover && !value)
			{
				if (this.data.IsSelected)
				{
					this.ShowArmySelectionOutline();
				}
				else
				{
					this.ShowArmyConstOutline();
				}
			}
			if (!this.isHover && value)
			{
				this.ShowArmyHoverOutline();
			}            
			this.isHover = value;
		}
	}

	private void Awake()
	{
	}

	private void Start()
	{
		UnitSpeedInfo mSpeedInfo = DisplayChild.GetComponent<UnitSpeedInfo>();
		if(mSpeedInfo != null)
		{
			uac.SetSpeed(mSpeedInfo);
		}
	}
	
	private void OnDestroy()
	{
	}

    private void Update()
    {
        // On the first moving frame tmp becomes 1 and no cross-fade happens; from the second frame
        // on, walk or fly starts if it is not already playing.
        if (data.animateMoving)
        {
            tmp++;
            if (!uac.IsPlaying(data.IsFlyer ? UnitAnimationType.FLY : UnitAnimationType.WALK_NORMAL) && tmp > 1)
            {
                uac.CrossFade(data.IsFlyer ? UnitAnimationType.FLY : UnitAnimationType.WALK_NORMAL);
            }

            transform.position = data.DisplayPosition;
            transform.rotation = data.displayRotation;
        }
        else if (uac.IsPlaying(data.IsFlyer ? UnitAnimationType.FLY : UnitAnimationType.WALK_NORMAL) && tmp > 1)
        {
            // Idle is cross-faded in only once after moving ends, because tmp is reset to 0 here.
            uac.CrossFade(data.IdleType);
            tmp = 0;
        }
        // The idle types are copied every frame, so the controller always uses the data's current
        // choice.
        uac.DefaultIdleSmall = data.IdleType;
        uac.DefaultIdleBig = data.IdleType2;
    }

	public IEnumerator PlayAnimation(UnitAnimationType type, bool queueIdle, bool destroy)
	{
		this.uac.CrossFade(type);
		if (queueIdle)
		{
			this.uac.CrossFadeQueued(UnitAnimationType.IDLE);
		}
		yield return base.StartCoroutine(this.uac.WaitForAnimationEnd(type, 1));
		if (destroy)
		{
			// The index is taken before DestroyImmediate and then used to remove this army from
			// WorldArmyManager.armiesGO.
			int mIndex = WorldArmyManager.armiesGO.IndexOf(this);
			UnityEngine.Object.DestroyImmediate(base.gameObject);
			WorldArmyManager.armiesGO.RemoveAt(mIndex);
		}
		yield break;
	}

	/// <summary>
	/// Each Show method first removes all outline materials, so these methods leave at most one
	/// outline on a renderer.
	/// </summary>
	public void ShowArmyConstOutline()
    {
		this.HideArmyOutline();
        this.ShowArmyOutline(Data.faction.outlineConstMaterial);
    }
	
	public void ShowArmySelectionOutline()
    {
		this.HideArmyOutline();
        this.ShowArmyOutline(Data.faction.outlineSelectedMaterial);
    }
	
	public void ShowArmyHoverOutline()
    {
		this.HideArmyOutline();
        this.ShowArmyOutline(Data.faction.outlineHoverMaterial);
    }
	
	private void ShowArmyOutline(Material outlineMat)
	{
		if (this.DisplayChild != null)
		{
			Transform mSpawn = this.DisplayChild.transform.FindChild("Spawn");
			if (mSpawn != null)
			{
			    if (this.ur != null)
			    {
			        foreach (Renderer mRenderer in this.ur.renderers)
			        {
			            var materialsArr = new List<Material>(mRenderer.sharedMaterials);
			            // The outline becomes an extra entry at the end of the renderer's material
			            // array.
			            materialsArr.Add(outlineMat);
			            // Setting sharedMaterials keeps the original material references on the renderer.
			            mRenderer.sharedMaterials = materialsArr.ToArray();
			        }
			    }
			    else
			    {
			        // Without cached UnitRenderers, only the direct children of Spawn are
			        // searched, not deeper descendants.
			        foreach (Transform mTransform in mSpawn)
			        {
			            Renderer mRenderer = mTransform.GetComponent<Renderer>();
			            if (mRenderer != null)
			            {
			                var materialsArr = new List<Material>(mRenderer.sharedMaterials);
			                materialsArr.Add(outlineMat);
			                mRenderer.sharedMaterials = materialsArr.ToArray();
						
			            }
			        }
			    }
			}
		}
	}
	
	private void HideArmyOutline()
	{
		if (this.DisplayChild != null)
		{
			Transform mSpawn = this.DisplayChild.transform.FindChild("Spawn");
			if (mSpawn != null)
			{
			    if (this.ur != null)
			    {
			        foreach (Renderer mRenderer in this.ur.renderers)
			        {
			            var materialsArr = new List<Material>(mRenderer.sharedMaterials);
			            // Every copy of each of the three faction outline materials is removed, so
			            // duplicates are cleared too.
			            materialsArr.RemoveAll((Material m) => m == Data.faction.outlineConstMaterial);
			            materialsArr.RemoveAll((Material m) => m == Data.faction.outlineSelectedMaterial);
			            materialsArr.RemoveAll((Material m) => m == Data.faction.outlineHoverMaterial);
			            mRenderer.sharedMaterials = materialsArr.ToArray();
			        }
			    }
			    else
			    {
			        foreach (Transform mTransform in mSpawn)
			        {
			            Renderer mRenderer = mTransform.GetComponent<Renderer>();
			            if (mRenderer != null)
			            {
			                var materialsArr = new List<Material>(mRenderer.sharedMaterials);
			                materialsArr.RemoveAll((Material m) => m == Data.faction.outlineConstMaterial);
			                materialsArr.RemoveAll((Material m) => m == Data.faction.outlineSelectedMaterial);
			                materialsArr.RemoveAll((Material m) => m == Data.faction.outlineHoverMaterial);
			                mRenderer.sharedMaterials = materialsArr.ToArray();
			            }
			        }
			    }
			}
		}
	}

    /// <summary>
    /// Replaces any civilian model already shown with a new one, spawned under this army with the
    /// data's display rotation.
    /// </summary>
    public void ShowCivilianUnit(WorldUnitData unit)
    {
        this.HideCivilianUnit();
        this.CivilianDisplayChild = UnitSpawnInfo.SpawnWorldCivilian(base.transform, unit.spawn, this.data.displayRotation);
    }

    public void HideCivilianUnit()
    {
        if (civilianDisplayChild)
        {
            Destroy(civilianDisplayChild);
        }
        // Both the civilian model and its controller are destroyed. Unity's bool check skips any
        // that are null or already destroyed, and Destroy takes effect at the end of the frame.
        if (civilianUAC)
        {
            Destroy(civilianUAC);
        }
    }
	
	/// <summary>
	/// lookAtPosition is passed to SetLookRotation, so it is used as a direction, not as a world
	/// point.
	/// </summary>
	public IEnumerator RotateUnit(Vector3 lookAtPosition, float time)
	{
		Quaternion origin = base.transform.rotation;
		Quaternion end = base.transform.rotation;
		end.SetLookRotation(lookAtPosition);
		float deltaY = Mathf.Abs(origin.eulerAngles.y - end.eulerAngles.y);
		// Turns under 5 degrees are skipped, and so are turns over 355 degrees because yaw wraps
		// at 360. For example, going from yaw 2 to yaw 358 gives a difference of 356, so no turn
		// happens.
		if (deltaY < 5f || deltaY > 355f)
		{
			yield break;
		}
        this.uac.Play(UnitAnimationType.WALK_NORMAL);
		float startTime = Time.time;
		float endTime = startTime + time;
		float currentTime = startTime;
		while (currentTime < endTime)
		{
			// Quaternion.Lerp clamps t to the range 0 to 1, so the rotation holds at end if
			// Time.time passes endTime before the loop stops.
			base.transform.rotation = Quaternion.Lerp(origin, end, (Time.time - startTime) / time);
			currentTime += Time.deltaTime;
			yield return new WaitForSeconds(0.01f);
		}
		yield break;
	}
}
