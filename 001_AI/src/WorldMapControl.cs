/*
 * Drives the world-map camera over a fixed grid of reusable patch objects (patchesGO), which show
 * a sliding window onto the controlled plane's larger patch array. FixedUpdate turns keys,
 * screen-edge hovering, drags or a pending smooth move into a direction and an accelerating or
 * decaying speed, then moves the plane's local camera position. When that position leaves the
 * 0..patchSize range on an axis, the Next/Previous column and row methods shift the window by one
 * patch, hand meshes between neighbouring patch objects and rebuild the far edge. Update only
 * collects wheel input into a target zoom, and FixedUpdate eases toward it. ControlPlane must run
 * first, since it binds the patches and sets the initialized flag that FixedUpdate and
 * RefreshVisibilityPlanes check.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class WorldMapControl : MonoBehaviour {
	/// <summary>
	/// Shared by every instance and read elsewhere through the class; ChangeViewMode is the setter
	/// that also updates the camera.
	/// </summary>
	public static WorldViewMode viewMode;

	private WorldPatch[,] patchesGO;
	/// <summary>
	/// The plane currently shown. Its cameraPosition is local to the patch window rather than the
	/// whole map, and it stays on the plane, so switching back to a plane resumes its old view.
	/// </summary>
	public static WorldPlaneData controledPlane;

	public bool initialized = false;

	public Camera camera;

	public Vector3 cameraISOOffset;
	public Vector3 cameraTDOffset;

	/// <summary>
	/// Either cameraISOOffset or cameraTDOffset, depending on the view mode; added to every camera
	/// placement.
	/// </summary>
	Vector3 cameraOffset;

	/// <summary>
	/// Far clip saved in Start so that ToggleStrategic can restore it.
	/// </summary>
	private float cameraFarClip;

	int patchSizeX;
	int patchSizeY;

	int patchGOCountX;
	int patchGOCountY;

	public float scrollAcc;
	public float scrollSlowing;

	public float smoothScrollAcc;
	public float smoothScrollSlowing;

	public float dragScrollSpeed;
	public float dragScrollAcc;
	public float dragScrollSlowing;

	public float scrollSpeed = 1;
	public float smoothScrollSpeed = 1;

	/// <summary>
	/// Per-step movement direction and current scroll speed. FixedUpdate builds both up and decays
	/// them; CenterAtSmooth and ControlPlane reset speed.
	/// </summary>
	Vector3 dir = Vector3.zero;
	float speed = 0;

	public GameObject seabedGO;

	public bool allowMapMove = true;
	public bool allowZoom = true;

	public Vector3 cameraRotISO;
	public Vector3 cameraRotTD;

	public Vector3 fowISOOffset;
	public Vector3 fowTDOffset;

	public float zoom = 1;
	public float zoomSpeed = 2; //Time is Seconds

	public GameObject[,] resourceIcons;
	public GameObject[,] turnIcons;

	public Texture smallPathMarker;
	public Texture bigPathMarker;
	public Texture finalPathMarker;
	
	public Color selectionProjectorEnabled;
	public Color selectionProjectorDisabled;
	
	public LayerMask pathMarkerLand;
	public LayerMask pathMarkerWater;

	public LayerMask moveRaycastMask;

	public bool forceEdgeMapMove;

	public Vector2 cameraLeftRightBorder;
	public Vector2 cameraTopBottomBorder;

	public Vector3 centerISOOffset;
	public Vector3 centerTDOffset;

	public float zoomMin;
	public float zoomMax;

	/// <summary>
	/// smoothMove is true while CenterAtSmooth is travelling. smoothSlowing is set when the target
	/// comes into view, so the following deceleration uses smoothScrollSlowing.
	/// </summary>
	bool smoothMove = false;
	bool smoothSlowing = false;

	bool dragMove = false;
	bool dragMoveSlowing = false;

	WorldTileData smoothMoveTarget;
	Vector3 smoothMoveDir;

	/// <summary>
	/// Time of the last wheel input. FixedUpdate's zoom lerp measures from it, so easing restarts
	/// with each wheel tick.
	/// </summary>
	public float lastzoom = 1;
	float desiredZoom = 1;

	/// <summary>
	/// Accumulated drag delta in pixels, fed from outside. FixedUpdate consumes it and zeroes it
	/// each step.
	/// </summary>
	public Vector2 dragVector = Vector2.zero;
	Vector3 dragMoveStartPosition;

	public WorldTileData currentCenterTile;
	
	public UIAtlas resourcesNormal;
	public UIAtlas resourcesGrayscale;

	WorldPatchData patchData;

	/// <summary>
	/// Reused scratch list of distinct patches for CreateCollidersForHeightTests; cleared at the
	/// start of every call.
	/// </summary>
	List<WorldPatchData> patches = new List<WorldPatchData>();

	GameObject testHightParent;
	GameObject testHightParentShore;

	public static bool fogOfWarEnabled = true;

	/// <summary>
	/// Patch of the first tile in the last height-test build; a single-tile call in this same patch
	/// reuses the existing collider root.
	/// </summary>
	public WorldPatchData lastPatch;

	/// <summary>
	/// Caches the main camera and its far clip, and starts in the isometric offset to match the
	/// default view mode.
	/// </summary>
	void Start() {
		camera = Camera.main;
		camera.backgroundColor = Color.black;
		cameraOffset = cameraISOOffset;
		cameraFarClip = camera.farClipPlane;
	}

	/// <summary>
	/// Builds one HUD container per map column across the whole window (patchSizeX*patchGOCountX
	/// columns), each named by its column index, with a resource icon and a turn icon for every
	/// row. Both icon arrays are indexed [column, row] in window tile space, not world tile space.
	/// </summary>
	public void GenerateHUDIcons() {
		patchGOCountX = WorldUniverse.patchesGO.GetUpperBound(0)+1;
		patchGOCountY = WorldUniverse.patchesGO.GetUpperBound(1)+1;

		patchSizeX = WorldGlobal.mapCreator.patchSizeX;
		patchSizeY = WorldGlobal.mapCreator.patchSizeY;

		resourceIcons = new GameObject[patchSizeX*patchGOCountX, patchSizeY*patchGOCountY];
		turnIcons = new GameObject[patchSizeX*patchGOCountX, patchSizeY*patchGOCountY];

		GameObject go;

		for(int i = 0; i < patchSizeX*patchGOCountX; i++) {

			go = (GameObject) Instantiate(WorldGlobal.gui.emptyHUDContainer);

			go.transform.parent = WorldGlobal.gui.worldHUD.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;

			go.name = i.ToString();

			for(int j = 0; j < patchSizeY*patchGOCountY; j++) {

				resourceIcons[i, j] = (GameObject) Instantiate(WorldGlobal.gui.resourceIcon);
				// The container is looked up by the name just given to it, so names must stay
				// unique among worldHUD's children.
				resourceIcons[i, j].transform.parent = WorldGlobal.gui.worldHUD.transform.FindChild(i.ToString()).transform;
				resourceIcons[i, j].transform.position = new Vector3(i, j, i+j);

				turnIcons[i, j] = (GameObject) Instantiate(WorldGlobal.gui.turnIcon);
				turnIcons[i, j].transform.parent = WorldGlobal.gui.worldHUD.transform.FindChild(i.ToString()).transform;
				turnIcons[i, j].transform.position = new Vector3(i, j, i+j);
			}
		}
	}

	/// <summary>
	/// Coroutine that completes on the first frame after a smooth CenterAt move ends, that is, once
	/// SetCurrentCenterTile sees the target near the screen centre.
	/// </summary>
	public IEnumerator WaitForMoveEnd() {
		while(smoothMove)
			yield return null;
	}

	/// <summary>
	/// Runs the camera state machine at the fixed rate. Input or a pending move sets dir and
	/// buttonHeld, speed then accelerates or decays, the position is moved and wrapped across
	/// patches, and finally zoom is applied to the camera placement.
	/// </summary>
	void FixedUpdate() {
		if(initialized) {

			bool buttonHeld = false;

			// Keyboard and edge scrolling are ignored during a smooth move or a drag. Each
			// condition reads as key OR (edge allowed AND mouse within 0.5% of that screen edge),
			// so edge hovering works in builds but in the editor only when forceEdgeMapMove is
			// set.
			if(!smoothMove && !dragMove) {	
				if(WorldGlobal.keyboardInput.GetKey(WorldKeyboardInputType.MAP_RIGHT) || (!Application.isEditor || forceEdgeMapMove) && Input.mousePosition.x/Screen.width > 0.995f)
					if(allowMapMove) {
						buttonHeld = true;
						// In isometric view the camera is turned 45 degrees, so screen directions
						// map to diagonal world vectors. Several held keys add up, and the sum is
						// normalized later.
						if(viewMode == WorldViewMode.ISOMETRIC)
							dir += Vector3.right + Vector3.back;
						else
							dir += Vector3.right;
					}

				if(WorldGlobal.keyboardInput.GetKey(WorldKeyboardInputType.MAP_LEFT) || (!Application.isEditor || forceEdgeMapMove) && Input.mousePosition.x/Screen.width < 0.005f)
					if(allowMapMove) {
						buttonHeld = true;
						if(viewMode == WorldViewMode.ISOMETRIC)
							dir += Vector3.left + Vector3.forward;
						else
							dir += Vector3.left;
					}
				
				if(WorldGlobal.keyboardInput.GetKey(WorldKeyboardInputType.MAP_UP) || (!Application.isEditor || forceEdgeMapMove) && Input.mousePosition.y/Screen.height > 0.995f)
					if(allowMapMove) {
						buttonHeld = true;
						if(viewMode == WorldViewMode.ISOMETRIC)
							dir += Vector3.forward + Vector3.right;
						else
							dir += Vector3.forward;
					}

				if(WorldGlobal.keyboardInput.GetKey(WorldKeyboardInputType.MAP_DOWN) || (!Application.isEditor || forceEdgeMapMove) && Input.mousePosition.y/Screen.height < 0.005f)
					if(allowMapMove) {
						buttonHeld = true;
						if(viewMode == WorldViewMode.ISOMETRIC)
							dir += Vector3.back + Vector3.left;
						else
							dir += Vector3.back;
					}
			} 

			// Priority: a smooth move overrides input, then a drag, otherwise drag mode is
			// cleared.
			if(smoothMove) {
				buttonHeld = true;
				dir = smoothMoveDir;
			} else if(WorldTile.ShouldDrag) {
				dragMove = true;
				buttonHeld = true;
				dragMoveSlowing = false;
				
				speed = dragScrollSpeed;
				
				// The drag delta is scaled by half the screen size and negated so the map follows
				// the cursor. For example, dragging 96 px right on a 1920-wide screen gives dir.x
				// = -0.1. This vector is not normalized below, so faster drags move farther.
				dir = -new Vector3(dragVector.x/(Screen.width/2.0f), 0, dragVector.y/(Screen.height/2.0f));
				
				dragVector = Vector2.zero;
				
				if(viewMode == WorldViewMode.ISOMETRIC)
					dir = Quaternion.Euler(0, 45, 0)*dir;
			} else {
				dragMove = false;
			}


			// With no input, speed falls each step by 0.05 times the slowing rate of the mode that
			// ended (smooth, then drag, then plain scroll). When it reaches zero, direction and
			// slowing flags reset.
			if(!buttonHeld) {
				if(speed > 0)
					speed -= 0.05f*(smoothSlowing ? smoothScrollSlowing : dragMoveSlowing ? dragScrollSlowing : scrollSlowing);
				else {
					speed = 0;
					dir = Vector3.zero;
					smoothSlowing = false;
					dragMoveSlowing = false;
				}
			} else {
				if(!dragMove)
					dir.Normalize();

				// With input, speed rises by 0.05 times the mode's acceleration up to the mode's
				// cap. For example, scrollAcc 2 and scrollSpeed 1 reach full speed after 10 fixed
				// steps.
				if(speed < (smoothMove ? smoothScrollSpeed : dragMove ? dragScrollSpeed : scrollSpeed))
					speed += 0.05f*(smoothMove ? smoothScrollAcc : dragMove ? dragScrollAcc : scrollAcc);
				else
					speed = smoothMove ? smoothScrollSpeed : dragMove ? dragScrollSpeed : scrollSpeed;
			}

			if(speed > 0) {
				
				// Time.deltaTime inside FixedUpdate returns the fixed timestep.
				controledPlane.cameraPosition += dir*Time.deltaTime*speed;
				
				bool moveDeltaX = false;
				bool moveDeltaZ = false;
				
				//Collumns
				bool move = false;
				bool collumn = false;
				bool row = false;
				
				// Leaving the local range 0..patchSizeX triggers a one-patch window shift. Any
				// drawn tile path is cleared before the shift and reapplied after it, so it is
				// redrawn on the rebound patches.
				if(controledPlane.cameraPosition.x >= patchSizeX) {
					WorldGlobal.mouseInput.ClearLastTilePath();
					moveDeltaX = NextCollumn();
					move = true;
					collumn = true;
				} else if(controledPlane.cameraPosition.x < 0) {
					WorldGlobal.mouseInput.ClearLastTilePath();
					moveDeltaX = PreviousCollumn();
					move = true;
					collumn = true;
				}
				
				//Rows
				if(controledPlane.cameraPosition.z >= patchSizeY) {
					WorldGlobal.mouseInput.ClearLastTilePath();
					moveDeltaZ = NextRow();
					move = true;
					row = true;
				} else if(controledPlane.cameraPosition.z < 0) {
					WorldGlobal.mouseInput.ClearLastTilePath();
					moveDeltaZ = PreviousRow();
					move = true;
					row = true;
				}
				
				//Apply
				if(!move) {
					camera.transform.position = controledPlane.cameraPosition + cameraOffset;
				} else {
					WorldGlobal.mouseInput.ApplyLastTilePath();
					
					// The shift was refused at a non-wrapping map edge. If the camera is also
					// outside the configured border on that axis, this step's movement on that
					// axis is undone, which stops the camera there.
					if(collumn && !moveDeltaX) {
						if(controledPlane.cameraPosition.x < cameraLeftRightBorder.x || controledPlane.cameraPosition.x > cameraLeftRightBorder.y) {						
							controledPlane.cameraPosition.x -= (dir*Time.deltaTime*speed).x;
						}					
					}
					
					if(row && !moveDeltaZ) {
						if(controledPlane.cameraPosition.z < cameraTopBottomBorder.x || controledPlane.cameraPosition.z > cameraTopBottomBorder.y) {						
							controledPlane.cameraPosition.z -= (dir*Time.deltaTime*speed).z;
						}					
					}
					
					camera.transform.position = controledPlane.cameraPosition + cameraOffset;
				}

				// Updates the centre tile (which may end a smooth move) and the ambient state only
				// when the camera actually moved.
				SetCurrentCenterTile();
				AmbientController.Refresh();
			}

			//Zoom
			
			if(zoom != desiredZoom)
				zoom = Mathf.Lerp(zoom, desiredZoom, (Time.time-lastzoom)*zoomSpeed);

			Quaternion qCamRot = camera.transform.localRotation;
			// This final placement overrides the ones above: the camera is pushed back along its
			// own viewing axis by zoom.
			camera.transform.position = qCamRot * new Vector3(0,0,-zoom) + controledPlane.cameraPosition + cameraOffset;

			//Dev

			if(WorldGlobal.devMode) {
				if(Input.GetKeyDown(KeyCode.R)) {
					RefreshVisibilityPlanes();
				}
			}			
		}
	}

	/// <summary>
	/// Gathers wheel input only when zoom is allowed, the pointer is off the GUI and strategic view
	/// is off. A wheel value of 0.1 with zoomSpeed 2 lowers desiredZoom by 0.2 (closer), clamped to
	/// zoomMin..zoomMax.
	/// </summary>
	void Update() {
		if(!WorldGlobal.isInitialized) return;
		if(allowZoom)
			if(!WorldGlobal.mouseInput.onGUI)
				if(!StrategicViewGlobal.IsStrategicView)
					if(Input.GetAxis("Mouse ScrollWheel")*zoomSpeed != 0) {					
						desiredZoom -= Input.GetAxis("Mouse ScrollWheel")*zoomSpeed;
						desiredZoom = Mathf.Clamp(desiredZoom, zoomMin, zoomMax);
						lastzoom = Time.time;
					}
	}

	/// <summary>
	/// A 0.5 far clip hides almost the whole world map while strategic view is active; turning it
	/// off restores the far clip cached in Start.
	/// </summary>
	public void ToggleStrategic(bool state) {
		camera.farClipPlane = state ? 0.5f : cameraFarClip;
	}

	/// <summary>
	/// Switches plane first if the tile belongs to another one. It moves smoothly only when the
	/// tile is shown, a centre tile is known and no smooth move is running; otherwise it jumps at
	/// once. The strategic view's map control is centred the same way in each branch.
	/// </summary>
	public void CenterAt(WorldTileData tile, bool forceQuickIfPossible=false) {
		if(tile.plane != controledPlane)
			ControlPlane(tile.plane);

		if(forceQuickIfPossible) {
			smoothMove = false;
			currentCenterTile = tile;

			CenterAt(new Vector2(tile.Position.x, tile.Position.z));
			StrategicViewGlobal.me.svMapControl.CenterAt(tile);
		} else if(tile.IsShown && currentCenterTile != null && !smoothMove) {
			CenterAtSmooth(tile);
			StrategicViewGlobal.me.svMapControl.CenterAtSmooth(tile);
		} else {
			smoothMove = false;
			currentCenterTile = tile;
			
			CenterAt(new Vector2(tile.Position.x, tile.Position.z));
			StrategicViewGlobal.me.svMapControl.CenterAt(tile);
		}	
	}

	/// <summary>
	/// Jumps to a world x/z position. It picks the window origin so the target patch sits in the
	/// window's second column and row, rebuilds every patch mesh, then recomputes the centre tile.
	/// </summary>
	void CenterAt(Vector2 center) {
		// Floor division gives the patch holding the point. For example, x 37 with patchSizeX 8
		// gives patch 4.
		int patchX = Mathf.FloorToInt(center.x/patchSizeX);
		int patchY = Mathf.FloorToInt(center.y/patchSizeY);

		int realPatchX = patchX;
		int realPatchY = patchY;

		// Only axes that do not wrap are clamped, so the window cannot extend past the map edge.
		if(controledPlane.WrapMode == PlaneWrapMode.LEFT_RIGHT || controledPlane.WrapMode == PlaneWrapMode.NONE)
			patchY = Mathf.Clamp(patchY, 0, controledPlane.patchCountY-WorldGlobal.mapCreator.patchGOCountY+1);

		if(controledPlane.WrapMode == PlaneWrapMode.TOP_BOTTOM || controledPlane.WrapMode == PlaneWrapMode.NONE)
			patchX = Mathf.Clamp(patchX, 0, controledPlane.patchCountX-WorldGlobal.mapCreator.patchGOCountX+1);

		// Origin one patch before the target. For example, patch 4 gives origin 3 and a local
		// camera x of 37 - 4*8 = 5.
		controledPlane.CurrentPatchX = patchX-1;
		controledPlane.CurrentPatchY = patchY-1;

		// At a non-wrapping edge the origin is pinned to 0 and the target treated as column 1; on
		// a wrapping axis the origin wraps to the last patch.
		if(controledPlane.CurrentPatchX < 0) {
			if(controledPlane.WrapMode == PlaneWrapMode.TOP_BOTTOM || controledPlane.WrapMode == PlaneWrapMode.NONE) {
				patchX = 1;
				controledPlane.CurrentPatchX = 0;
			} else {
				controledPlane.CurrentPatchX = controledPlane.patchCountX-1;
			}
		}		

		if(controledPlane.CurrentPatchY < 0) {
			if(controledPlane.WrapMode == PlaneWrapMode.LEFT_RIGHT || controledPlane.WrapMode == PlaneWrapMode.NONE) {
				patchY = 1;
				controledPlane.CurrentPatchY = 0; 
			} else {
				controledPlane.CurrentPatchY = controledPlane.patchCountY-1;
			}			
		}

		controledPlane.cameraPosition = new Vector3(center.x, 0, center.y) - new Vector3(patchX*patchSizeX, 0, patchY*patchSizeY);

		Quaternion qCamRot = camera.transform.localRotation;
		camera.transform.position = qCamRot * new Vector3(0,0,-zoom) + controledPlane.cameraPosition + cameraOffset;
		

		RefreshPatchesGO(true);
		RefreshVisibilityPlanes();

		SetCurrentCenterTile();
	}

	/// <summary>
	/// Stores an unnormalized direction from the current centre to the target; FixedUpdate
	/// normalizes it. Resetting speed makes the move ramp up through smoothScrollAcc.
	/// </summary>
	void CenterAtSmooth(WorldTileData tile) {
		smoothMoveDir = tile.DisplayPosition - currentCenterTile.DisplayPosition;
		smoothMoveTarget = tile;

		smoothMove = true;

		speed = 0;
	}

	/// <summary>
	/// Finds the tile near the screen centre by raycasting from viewport (0.45, 0.45), falling back
	/// to (0.4, 0.4) and then (0.35, 0.35). The Terrain layer is excluded from each ray, and the
	/// first hit carrying a WorldTile wins. If none hits, currentCenterTile stays unchanged.
	/// </summary>
	void SetCurrentCenterTile() {
		RaycastHit hit;

		bool found = false;
		
		if(Physics.Raycast(Camera.main.ViewportPointToRay(new Vector3(0.45f, 0.45f, 0)), out hit, float.MaxValue, ~(1 << LayerMask.NameToLayer("Terrain")))) {	

			WorldTile tile = hit.collider.GetComponent<WorldTile>();

			if(tile != null) {
				found = true;

				currentCenterTile = tile.Data;
				// Normalized map position for the minimap camera icon. For example, tile x 50 on a
				// 200-wide plane gives 0.25.
				Vector2 camPos = new Vector2((float) tile.Data.x/(float) controledPlane.width , (float) tile.Data.y/(float) controledPlane.height); 
				WorldGUI.main.RefreshCameraIcon(camPos);

				// A smooth move ends once its target is within this tile's 20-neighbourhood (or is
				// this tile), and deceleration then takes over.
				if(smoothMove) {
					if(tile.Data.Neighbours20AndI.Contains(smoothMoveTarget)) {
						smoothMove = false;
						smoothSlowing = true;
					}
				}
			}
		}
		
		if(!found) {	
			if(Physics.Raycast(Camera.main.ViewportPointToRay(new Vector3(0.4f, 0.4f, 0)), out hit, float.MaxValue, ~(1 << LayerMask.NameToLayer("Terrain")))) {	

				WorldTile tile = hit.collider.GetComponent<WorldTile>();
				if(tile != null) {
					found = true;

					currentCenterTile = tile.Data;

					Vector2 camPos = new Vector2((float) tile.Data.x/(float) controledPlane.width , (float) tile.Data.y/(float) controledPlane.height); 
					WorldGUI.main.RefreshCameraIcon(camPos);

					if(smoothMove) {
						if(tile.Data.Neighbours20AndI.Contains(smoothMoveTarget)) {
							smoothMove = false;
							smoothSlowing = true;
						}
					}
				}
			}
		}

		if(!found) {	
			if(Physics.Raycast(Camera.main.ViewportPointToRay(new Vector3(0.35f, 0.35f, 0)), out hit, float.MaxValue, ~(1 << LayerMask.NameToLayer("Terrain")))) {	

				WorldTile tile = hit.collider.GetComponent<WorldTile>();
				if(tile != null) {
					found = true;
					
					currentCenterTile = tile.Data;

					Vector2 camPos = new Vector2((float) tile.Data.x/(float) controledPlane.width , (float) tile.Data.y/(float) controledPlane.height); 
					WorldGUI.main.RefreshCameraIcon(camPos);

					if(smoothMove) {
						if(tile.Data.Neighbours20AndI.Contains(smoothMoveTarget)) {
							smoothMove = false;
							smoothSlowing = true;
						}
					}
				}
			}
		}

	}

	/// <summary>
	/// Does nothing if the mode is unchanged. Otherwise it rebinds patches, swaps rotation and
	/// offset, and resets zoom to 2. The camera position set here has no zoom term; the next
	/// FixedUpdate adds it.
	/// </summary>
	public void ChangeViewMode(WorldViewMode viewMode) {
		if(WorldMapControl.viewMode != viewMode) {
			WorldMapControl.viewMode = viewMode;

			RefreshPatchesGO();
			
			if(viewMode == WorldViewMode.TOPDOWN) {
				camera.transform.rotation = Quaternion.Euler(cameraRotTD);
				camera.orthographic = false;
				cameraOffset = cameraTDOffset;
				zoom = 2;
			}
			
			if(viewMode == WorldViewMode.ISOMETRIC) {
				camera.orthographic = false;
				camera.transform.rotation = Quaternion.Euler(cameraRotISO);
				cameraOffset = cameraISOOffset;
				zoom = 2;
			}
			
			camera.transform.position = controledPlane.cameraPosition + cameraOffset;
		}
	}

	/// <summary>
	/// Switches the shown plane. initialized is cleared for the duration so that FixedUpdate and
	/// RefreshVisibilityPlanes skip while patches are rebound to the new plane's data, materials,
	/// pathfinding graph, lighting, water and audio.
	/// </summary>
	public void ControlPlane(WorldPlaneData plane) {
		initialized = false;

		patchesGO = WorldUniverse.patchesGO;

		patchGOCountX = patchesGO.GetUpperBound(0)+1;
		patchGOCountY = patchesGO.GetUpperBound(1)+1;
		
		patchSizeX = WorldGlobal.mapCreator.patchSizeX;
		patchSizeY = WorldGlobal.mapCreator.patchSizeY;

		speed = 0;

		// No previous plane means this is the first plane shown, which delays the music change in
		// DelayedChangePlaylist.
		bool fromMainMenu = true;
		PlaneType oldPlaneType = PlaneType.PRIME;

		if(controledPlane != null) {
			fromMainMenu = false;
			controledPlane.HidePlane();
			oldPlaneType = controledPlane.type;
		}

		bool changedPlaneType = false;

		if(controledPlane == null)
			changedPlaneType = true;
		else if(controledPlane.type != plane.type)
			changedPlaneType = true;

		//Set New Plane
		controledPlane = plane;
		controledPlane.ShowPlane();

		camera.transform.position = controledPlane.cameraPosition + cameraOffset;

		//Set Ground
		for(int i = 0; i < patchGOCountX; i++) {
			for(int j = 0; j < patchGOCountY; j++) {

				//So we dont destroy the mesh already in patch new patches
				if(patchesGO[i, j].coastChildMF.sharedMesh != null)
					patchesGO[i, j].coastChildMF.sharedMesh = null;

				if(patchesGO[i, j].foamChildMF.sharedMesh != null)
					UnityEngine.Object.Destroy(patchesGO[i, j].foamChildMF.sharedMesh);

				patchesGO[i, j].groundChildMF.sharedMesh = null;

				// The modulo wraps the window around the plane. For example, origin 6 on an
				// 8-patch axis puts window column 3 on patch 1.
				patchesGO[i, j].Data = plane.patches[(controledPlane.CurrentPatchX+i)%controledPlane.patchCountX, (controledPlane.CurrentPatchY+j)%controledPlane.patchCountY];

				patchesGO[i ,j].SetGround();

				if(WorldMapCreator.coastOnPatch)
					patchesGO[i, j].SetCoast();

				if(WorldMapCreator.treesOnPatch)
					patchesGO[i, j].SetTreesISO();
				
				patchesGO[i, j].groundChildRE.material = plane.groundMaterial;
				patchesGO[i, j].coastChildRE.material = plane.coastMaterial;
				for(int u = 0; u < patchesGO[i, j].fowChildMF.Length; u++)
					patchesGO[i, j].fowChildRE[u].material = plane.graphicsInfo.fowMaterial[u];

				//Water
				patchesGO[i, j].foamChildRE.material = plane.graphicsInfo.foamMaterial;
				patchesGO[i, j].foamChildRE.GetComponent<WaveAnimation>().SetMaterial();

				// Tree objects are swapped only when the plane type differs, or when no plane was
				// shown before.
				if(changedPlaneType)
					patchesGO[i, j].ChangeTrees(oldPlaneType, plane.type);

				patchesGO[i, j].SetFoam();
			}
		}

		// Pathfinding uses graph slot 0, which is replaced by the new plane's graph.
		AstarPath.active.astarData.graphs[0] = controledPlane.Graph;

		// Set before RefreshVisibilityPlanes, which does nothing while initialized is false.
		initialized = true;

		RefreshVisibilityPlanes();

		if(controledPlane.graphicsInfo.gameObject.GetComponent<RenderSettingStorage>() != null)
			controledPlane.graphicsInfo.gameObject.GetComponent<RenderSettingStorage>().SetSettings();

		if(controledPlane.graphicsInfo.GetComponent<Light>() != null)
			SetMainLight(controledPlane.graphicsInfo.transform);

		//Water
		seabedGO.GetComponent<Renderer>().sharedMaterial = controledPlane.graphicsInfo.seabedMaterial;
		seabedGO.transform.localPosition = new Vector3(seabedGO.transform.localPosition.x,plane.generatorInfo.seabedHeight,seabedGO.transform.localPosition.z);
		WorldGlobal.mapCreator.waterGO.parent.gameObject.SetActive(!controledPlane.generatorInfo.useCloudsInsteadOfWater);
		WorldGlobal.mapCreator.cloudsGO.SetActive(controledPlane.generatorInfo.useCloudsInsteadOfWater);

		WorldGlobal.mapCreator.waterGO.GetComponent<WaterBase>().waterQuality = controledPlane.graphicsInfo.waterQuality;
		WorldGlobal.mapCreator.waterGO.GetComponent<WaterBase>().edgeBlend = controledPlane.graphicsInfo.waterEdgeBlend;

		if(!controledPlane.generatorInfo.useCloudsInsteadOfWater)
			SetWaterMaterial(controledPlane.graphicsInfo.waterMaterial);

		Vector3 newWaterPos = WorldGlobal.mapCreator.waterGO.transform.localPosition;
		newWaterPos.y = plane.generatorInfo.waterHeight;
		WorldGlobal.mapCreator.waterGO.transform.localPosition = newWaterPos; 

		WorldGUI.main.SetMiniMap(controledPlane, WorldGlobal.currentPlayerFaction);

		foreach(WorldPatch patch in patchesGO) {
			foreach(WorldTile tile in patch.tilesGO) {
				Vector3 newSwampWaterPos = tile.swampWaterRE.transform.position;
				newSwampWaterPos.y = controledPlane.generatorInfo.swampHeight + controledPlane.generatorInfo.swampWaterHeightOffset;
				tile.swampWaterRE.transform.position = newSwampWaterPos;

				// Swamp water material is assigned only when missing; tiles that already have one
				// keep it.
				if(tile.swampWaterRE.sharedMaterial == null)
					tile.swampWaterRE.sharedMaterial = tile.Data.IsVisibleByCurrentPlayer ? controledPlane.graphicsInfo.swampWaterMaterial : controledPlane.graphicsInfo.swampWaterInvisibleMaterial;
			}
		}

		// This is a sharedMaterial, so the colour change reaches every renderer using that
		// material, not only this tile.
		patchesGO[0, 0].tilesGO[0, 0].visibilityPlaneRE.sharedMaterial.color = plane.graphicsInfo.invisibleGrayColor;

		Shader.SetGlobalVector("_MyLuminanceMult", controledPlane.graphicsInfo.grayscaleMult);

		SetCurrentCenterTile();

		//Unload not used assets
		StartCoroutine(UnloadAssets());

		//Resize Strategic view overlay
		if(StrategicViewGlobal.IsStrategicView)
			WorldGlobal.me.StartCoroutine(StrategicViewGlobal.RefreshChangePlane());

		//Change Music
		StartCoroutine(DelayedChangePlaylist(fromMainMenu));

		// UPDATE AMBIENT OM CHANGE
		AmbientController.Refresh();
		WorldGUI.me.RefreshPlanesButtons();
	}

	/// <summary>
	/// After leaving the main menu, it waits 2 seconds before closing the menu playlist; a plane
	/// switch in game changes the playlist at once.
	/// </summary>
	IEnumerator DelayedChangePlaylist(bool fromMainMenu) {
		if(fromMainMenu) {
			yield return new WaitForSeconds(2);
			MasterAudioPlaylistManager.CloseMainMenu();
		}

		MasterAudioPlaylistManager.EnterPlane(controledPlane.type);
	}

	/// <summary>
	/// Finds the water object by name and points its WaterBase, its SetFakeMVPMatrix and each
	/// direct child renderer at the same material.
	/// </summary>
	void SetWaterMaterial(Material mat) {
		Transform trWater = GameObject.Find("WWater").transform.FindChild("Water4Example (Advanced)");
		trWater.GetComponent<WaterBase>().sharedMaterial = mat;
		trWater.GetComponent<SetFakeMVPMatrix>().mat = mat;

		foreach(Transform t in trWater) {
			if(t.GetComponent<Renderer>() != null)
				t.GetComponent<Renderer>().sharedMaterial = mat;
		}
	}

	/// <summary>
	/// Copies rotation, colour and intensity from the plane's light into the scene light named
	/// WLight.
	/// </summary>
	void SetMainLight(Transform l) {
		Transform light = GameObject.Find("WLight").transform;
		
		light.transform.localRotation = l.transform.localRotation;
		light.GetComponent<Light>().color = l.GetComponent<Light>().color;
		light.GetComponent<Light>().intensity = l.GetComponent<Light>().intensity;
	}

	/// <summary>
	/// Yields the unload operation so that the coroutine finishes once unloading has completed.
	/// </summary>
	IEnumerator UnloadAssets() {
		yield return Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Rebuilds fog-of-war and tile visibility for every patch object. The old fog mesh in slot 0
	/// is destroyed before SetFOW makes a new one, and when fog is off the renderers are only
	/// disabled. The info textures are then uploaded with Apply.
	/// </summary>
	public void RefreshVisibilityPlanes() {
		if(initialized) {
			foreach(WorldTile t in WorldUniverse.tilesGO) {
				t.Refresh(true);
			}
			
			foreach(WorldPatch p in WorldUniverse.patchesGO) {
				if(p.fowChildMF[0].sharedMesh != null)
					Destroy(p.fowChildMF[0].sharedMesh);
				
				if(fogOfWarEnabled) {
					for(int i = 0; i < p.fowChildRE.Length; i++)
						p.fowChildRE[i].enabled = true;
					p.SetFOW();
				} else {
					for(int i = 0; i < p.fowChildRE.Length; i++)
						p.fowChildRE[i].enabled = false;
				}
			}

			WorldPatch[,] patches = WorldUniverse.patchesGO;

			for(int i = 0; i < patches.GetLength(0); i++) {
				for(int j = 0; j < patches.GetLength(1); j++) {
					WorldPatch p = patches[i, j];

					p.MoveTrees(p.data);
				}
			}

			controledPlane.infoTex1.Apply();
			controledPlane.infoTex2.Apply();
		}
	}

	/// <summary>
	/// Shifts the window one patch right. On a non-x-wrapping plane it refuses once the origin
	/// would pass patchCountX - patchGOCountX (for example 7 with 10 patches and a 3-wide window)
	/// and returns false so FixedUpdate can stop the camera.
	/// </summary>
	bool NextCollumn() {
		controledPlane.CurrentPatchX++;
		if(controledPlane.CurrentPatchX > controledPlane.patchCountX-patchGOCountX && controledPlane.WrapMode != PlaneWrapMode.LEFT_RIGHT && controledPlane.WrapMode != PlaneWrapMode.BOTH) {
			controledPlane.CurrentPatchX--;
			return false;
		}

		if(controledPlane.CurrentPatchX >= controledPlane.patchCountX)
			controledPlane.CurrentPatchX = 0;

		// Rebinds patch data first, so that mesh rebuilds below read the new patches.
		RefreshPatchesGO();

		// Column order matters: going left to right, column i takes column i+1's mesh before that
		// column is overwritten. Column 0's own meshes leave the view and are released first, and
		// the last column is built fresh.
		for(int i = 0; i < patchGOCountX; i++) {
			if(i != patchGOCountX-1) {
				for(int j = 0; j < patchGOCountY; j++) {

					//Our mesh becomes null since we use that mesh to fill our left collumn
					if(i == 0) {
						patchesGO[i, j].groundChildMF.sharedMesh = null;
						UnityEngine.Object.Destroy(patchesGO[i ,j].foamChildMF.sharedMesh);
						UnityEngine.Object.Destroy(patchesGO[i ,j].fowChildMF[0].sharedMesh);
					}
				
					patchesGO[i, j].SetGround(patchesGO[i+1, j].groundChildMF.sharedMesh);
					patchesGO[i, j].SetFoam(patchesGO[i+1, j].foamChildMF.sharedMesh);
					patchesGO[i, j].SetFOW(patchesGO[i+1, j].fowChildMF[0].sharedMesh);

					if(WorldMapCreator.coastOnPatch) {
						if(i == 0)
							patchesGO[i, j].coastChildMF.sharedMesh = null;

						patchesGO[i, j].SetCoast(patchesGO[i+1, j].coastChildMF.sharedMesh);
					}
				}
			} else {
				for(int j = 0; j < patchGOCountY; j++) {

					if(i == 0) {
						patchesGO[i, j].groundChildMF.sharedMesh = null;
						UnityEngine.Object.Destroy(patchesGO[i ,j].foamChildMF.sharedMesh);
						UnityEngine.Object.Destroy(patchesGO[i ,j].fowChildMF[0].sharedMesh);
					}

					patchesGO[i, j].SetGround();
					patchesGO[i, j].SetFoam();
					patchesGO[i, j].SetFOW();

					if(WorldMapCreator.coastOnPatch) {
						if(i == 0)
							patchesGO[i, j].coastChildMF.sharedMesh = null;

						patchesGO[i, j].SetCoast();
					}
				}
			}
		}

		// Moves the local camera position back by a fixed 8 on x after the window steps forward.
		controledPlane.cameraPosition.x -= 8; 

		return true;
	}

	/// <summary>
	/// Mirror of NextCollumn. It walks columns from right to left so each one takes its left
	/// neighbour's mesh, releases the rightmost column's meshes and builds column 0 fresh.
	/// </summary>
	bool PreviousCollumn() {
		controledPlane.CurrentPatchX--;
		if(controledPlane.CurrentPatchX < 0 && controledPlane.WrapMode != PlaneWrapMode.LEFT_RIGHT && controledPlane.WrapMode != PlaneWrapMode.BOTH) {
			controledPlane.CurrentPatchX++;
			return false;
		}

		if(controledPlane.CurrentPatchX < 0)
			controledPlane.CurrentPatchX = controledPlane.patchCountX-1;

		RefreshPatchesGO();

		for(int i = patchGOCountX-1; i >= 0; i--) {
			if(i != 0) {
				for(int j = 0; j < patchGOCountY; j++) {

					//Our mesh becomes null since we use that mesh to fill our left collumn
					if(i == patchGOCountX-1) {
						patchesGO[i, j].groundChildMF.sharedMesh = null;
						UnityEngine.Object.Destroy(patchesGO[i ,j].foamChildMF.sharedMesh);
						UnityEngine.Object.Destroy(patchesGO[i ,j].fowChildMF[0].sharedMesh);
					}

					patchesGO[i, j].SetGround(patchesGO[i-1, j].groundChildMF.sharedMesh);
					patchesGO[i, j].SetFoam(patchesGO[i-1, j].foamChildMF.sharedMesh);
					patchesGO[i, j].SetFOW(patchesGO[i-1, j].fowChildMF[0].sharedMesh);

					if(WorldMapCreator.coastOnPatch) {
						if(i == patchGOCountX-1)
							patchesGO[i, j].coastChildMF.sharedMesh = null;

						patchesGO[i, j].SetCoast(patchesGO[i-1, j].coastChildMF.sharedMesh);
					}
				}
			} else {
				for(int j = 0; j < patchGOCountY; j++) {

					if(i == patchGOCountX-1) {
						patchesGO[i, j].groundChildMF.sharedMesh = null;
						UnityEngine.Object.Destroy(patchesGO[i ,j].foamChildMF.sharedMesh);
						UnityEngine.Object.Destroy(patchesGO[i ,j].fowChildMF[0].sharedMesh);
					}

					patchesGO[i, j].SetGround();
					patchesGO[i, j].SetFoam();
					patchesGO[i, j].SetFOW();

					if(WorldMapCreator.coastOnPatch) {
						if(i == patchGOCountX-1) {
							patchesGO[i, j].coastChildMF.sharedMesh = null;
						}

						patchesGO[i, j].SetCoast();
					}
				}
			}
		}

		controledPlane.cameraPosition.x += 8; 

		return true;
	}

	/// <summary>
	/// Same as NextCollumn on the second array index and the z axis. Here i is the row and j the
	/// column.
	/// </summary>
	bool NextRow() {
		controledPlane.CurrentPatchY++;
		if(controledPlane.CurrentPatchY > controledPlane.patchCountY-patchGOCountY && controledPlane.WrapMode != PlaneWrapMode.TOP_BOTTOM && controledPlane.WrapMode != PlaneWrapMode.BOTH) {
			controledPlane.CurrentPatchY--;
			return false;
		}

		if(controledPlane.CurrentPatchY >= controledPlane.patchCountY)
			controledPlane.CurrentPatchY = 0;

		RefreshPatchesGO();

		for(int i = 0; i < patchGOCountY; i++) {
			if(i != patchGOCountY-1) {
				for(int j = 0; j < patchGOCountX; j++) {

					//Our mesh becomes null since we use that mesh to fill our left collumn
					if(i == 0) {
						patchesGO[j, i].groundChildMF.sharedMesh = null;
						UnityEngine.Object.Destroy(patchesGO[j ,i].foamChildMF.sharedMesh);
						UnityEngine.Object.Destroy(patchesGO[j ,i].fowChildMF[0].sharedMesh);
					}

					patchesGO[j, i].SetGround(patchesGO[j, i+1].groundChildMF.sharedMesh);
					patchesGO[j, i].SetFoam(patchesGO[j, i+1].foamChildMF.sharedMesh);
					patchesGO[j, i].SetFOW(patchesGO[j, i+1].fowChildMF[0].sharedMesh);

					if(WorldMapCreator.coastOnPatch) {
						if(i == 0)
							patchesGO[j, i].coastChildMF.sharedMesh = null;

						patchesGO[j, i].SetCoast(patchesGO[j, i+1].coastChildMF.sharedMesh);
					}
				}
			} else {
				for(int j = 0; j < patchGOCountX; j++) {

					if(i == 0) {
						patchesGO[j, i].groundChildMF.sharedMesh = null;
						UnityEngine.Object.Destroy(patchesGO[j ,i].foamChildMF.sharedMesh);
						UnityEngine.Object.Destroy(patchesGO[j ,i].fowChildMF[0].sharedMesh);
					}

					patchesGO[j, i].SetGround();
					patchesGO[j, i].SetFoam();
					patchesGO[j, i].SetFOW();

					if(WorldMapCreator.coastOnPatch) {
						if(i == 0)
							patchesGO[j, i].coastChildMF.sharedMesh = null;

						patchesGO[j, i].SetCoast();
					}
				}
			}
		}

		controledPlane.cameraPosition.z -= 8; 

		return true;
	}

	/// <summary>
	/// Mirror of NextRow, walking rows from the top index down and building row 0 fresh.
	/// </summary>
	bool PreviousRow() {
		controledPlane.CurrentPatchY--;
		if(controledPlane.CurrentPatchY < 0 && controledPlane.WrapMode != PlaneWrapMode.TOP_BOTTOM && controledPlane.WrapMode != PlaneWrapMode.BOTH) {
			controledPlane.CurrentPatchY++;
			return false;
		}

		if(controledPlane.CurrentPatchY < 0)
			controledPlane.CurrentPatchY = controledPlane.patchCountY-1;

		RefreshPatchesGO();

		for(int i = patchGOCountY-1; i >= 0; i--) {
			if(i != 0) {
				for(int j = 0; j < patchGOCountX; j++) {

					//Our mesh becomes null since we use that mesh to fill our left collumn
					if(i == patchGOCountY-1) {
						patchesGO[j, i].groundChildMF.sharedMesh = null;
						UnityEngine.Object.Destroy(patchesGO[j ,i].foamChildMF.sharedMesh);
						UnityEngine.Object.Destroy(patchesGO[j ,i].fowChildMF[0].sharedMesh);
					}

					patchesGO[j, i].SetGround(patchesGO[j, i-1].groundChildMF.sharedMesh);
					patchesGO[j, i].SetFoam(patchesGO[j, i-1].foamChildMF.sharedMesh);
					patchesGO[j, i].SetFOW(patchesGO[j, i-1].fowChildMF[0].sharedMesh);

					if(WorldMapCreator.coastOnPatch) {
						if(i == patchGOCountY-1)
							patchesGO[j, i].coastChildMF.sharedMesh = null;

						patchesGO[j, i].SetCoast(patchesGO[j, i-1].coastChildMF.sharedMesh);
					}
				}
			} else {
				for(int j = 0; j < patchGOCountX; j++) {

					if(i == patchGOCountY-1) {
						patchesGO[j, i].groundChildMF.sharedMesh = null;
						UnityEngine.Object.Destroy(patchesGO[j ,i].foamChildMF.sharedMesh);
						UnityEngine.Object.Destroy(patchesGO[j ,i].fowChildMF[0].sharedMesh);
					}

					patchesGO[j, i].SetGround();
					patchesGO[j, i].SetFoam();
					patchesGO[j, i].SetFOW();

					if(WorldMapCreator.coastOnPatch)
						patchesGO[j, i].SetCoast();
				}
			}
		}

		controledPlane.cameraPosition.z += 8; 

		return true;
	}

	/// <summary>
	/// Rebinds every patch object to the plane patch at origin plus its grid index, modulo the
	/// patch counts. The previously bound data is first marked not visible and hiding, so any patch
	/// that left the window keeps that state.
	/// </summary>
	public void RefreshPatchesGO(bool regenerateMeshes = false) {
		for(int i = 0; i < patchGOCountX; i++) {
			for(int j = 0; j < patchGOCountY; j++) {
				patchesGO[i, j].Data.IsVisible = false;
				patchesGO[i, j].Data.isHiding = true;
			} 
		}

		for(int i = 0; i < patchGOCountX; i++) {
			for(int j = 0; j < patchGOCountY; j++) {
				patchData = controledPlane.patches[(controledPlane.CurrentPatchX+i)%controledPlane.patchCountX, (controledPlane.CurrentPatchY+j)%controledPlane.patchCountY];

				patchesGO[i, j].Data = patchData;

				// With regenerateMeshes, the ground and foam meshes are rebuilt from scratch, as
				// CenterAt needs after a jump; window shifts pass false and move meshes
				// themselves.
				if(regenerateMeshes) {
					patchesGO[i, j].groundChildMF.sharedMesh = null;
					patchesGO[i, j].SetGround();

					if(WorldMapCreator.coastOnPatch) {
						if(i == 0)
							patchesGO[i, j].coastChildMF.sharedMesh = null;
						patchesGO[i, j].SetCoast();
					}

					UnityEngine.Object.Destroy(patchesGO[i, j].foamChildMF.sharedMesh);
					patchesGO[i, j].SetFoam();
				}
			}
		}

		// Army objects are repositioned against the new window, then the plane's info textures are
		// uploaded.
		Singleton<WorldArmyManager>.Me.RefreshArmiesGOPositions();

		controledPlane.infoTex1.Apply();
		controledPlane.infoTex2.Apply();


	}

	/// <summary>
	/// Single-tile convenience overload.
	/// </summary>
	public void CreateCollidersForHeightTests(WorldTileData tile, bool withShores = false) {
		CreateCollidersForHeightTests(new List<WorldTileData>{tile}, withShores);
	}

	/// <summary>
	/// Builds temporary colliders for height raycasts. Optional coast colliders are made per
	/// distinct patch of the tiles, and hill colliders for the tiles and their 8 neighbours that
	/// carry a hill mesh. Hill colliders go on the WorldMapHeightTests layer under the HEIGHT_TEST
	/// root, and shore colliders on WorldMapHeightTestsShore.
	/// </summary>
	public void CreateCollidersForHeightTests(List<WorldTileData> tiles, bool withShores = false) {
		patches.Clear();

		// A single tile in the same patch as the previous call reuses the existing root; patches
		// is then left empty, so no shore colliders are rebuilt even if withShores is set, while
		// hill colliders are replaced under the old root.
		if(!(tiles.Count == 1 && tiles[0].GetTilePatch() == lastPatch && testHightParent != null)) {

			foreach(WorldTileData t in tiles) {
				patches.Add(t.GetTilePatch());
				// Deduplicates after each add, so several tiles in one patch yield that patch
				// once.
				patches = patches.Distinct().ToList();
			}

			// DestroyImmediate removes the old roots and their colliders at once, rather than at
			// the end of the frame, before new ones are built.
			if(testHightParent)
				UnityEngine.Object.DestroyImmediate(testHightParent);

			if(testHightParentShore)
				UnityEngine.Object.DestroyImmediate(testHightParentShore);

			testHightParent = new GameObject("HEIGHT_TEST");
			testHightParent.transform.position = Vector3.zero;



			lastPatch = tiles[0].GetTilePatch();
		} else {
			// In the reuse case, only hill colliders are removed; shore children are on another
			// layer and stay.
			foreach(Transform child in testHightParent.transform)
				if(child.gameObject.layer == LayerMask.NameToLayer("WorldMapHeightTests"))
					UnityEngine.Object.Destroy(child.gameObject);
		}

		foreach(WorldPatchData p in patches) {
			if(withShores) {
				testHightParentShore = new GameObject ("HEIGHT_TEST_SHORE");
				testHightParentShore.layer = LayerMask.NameToLayer("WorldMapHeightTestsShore");
				testHightParentShore.transform.position = Vector3.zero;
				testHightParentShore.transform.parent = testHightParent.transform;
				
				GameObject coastGO = new GameObject();
				coastGO.AddComponent<MeshCollider>();
				// Reuses the patch object's current coast mesh when the patch is in the window;
				// otherwise a coast mesh is generated for the data.
				if(p.patchGO && p.patchGO.coastChildMF.sharedMesh != null) {
					(coastGO.GetComponent<Collider>() as MeshCollider).sharedMesh = p.patchGO.coastChildMF.sharedMesh;
				} else {
					(coastGO.GetComponent<Collider>() as MeshCollider).sharedMesh = WorldGlobal.mapCreator.CreateCoastMesh(p);

				}
				coastGO.transform.position = p.tiles[0, 0].Position;
				coastGO.transform.parent = testHightParentShore.transform;
				coastGO.layer = LayerMask.NameToLayer("WorldMapHeightTestsShore");
			}
		}

		List<WorldTileData> tilesToCreateMountainHeightMesh = new List<WorldTileData>();

		foreach(WorldTileData t in tiles) {
			if(t.mountainHillMesh)
				tilesToCreateMountainHeightMesh.Add(t);

			foreach(WorldTileData t2 in t.Neighbours8) {
				if(t2.mountainHillMesh)
					tilesToCreateMountainHeightMesh.Add(t2);
			}
		}

		foreach(WorldTileData t in tilesToCreateMountainHeightMesh) {
			GameObject hillGO = new GameObject();
			hillGO.AddComponent<MeshCollider>();
			// Matches the hill's placement: the tile position plus the hill offset, raised by the
			// tile's first ground height, with the -90 degree x rotation, y rotation and scale
			// taken from the tile data.
			hillGO.transform.position = t.Position+t.mountainHillPosition+new Vector3(0, t.groundHeight[0], 0);
			hillGO.transform.parent = testHightParent.transform;
			hillGO.transform.localRotation = Quaternion.Euler(-90, t.mountainHillYRotation, 0);
			hillGO.transform.localScale = t.mountainHillScale;
			hillGO.layer = LayerMask.NameToLayer("WorldMapHeightTests");
			(hillGO.GetComponent<Collider>() as MeshCollider).sharedMesh = t.mountainHillMesh;			
		}
	}
}
