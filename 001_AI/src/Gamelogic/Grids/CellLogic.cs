/*
 * Draws one cell of the strategic map: a base terrain sprite plus child sprites for exploration
 * shading, an army marker, a city range ring and shoreline edge pieces. ReceiveInfo binds the cell
 * to a WorldTileData, or with null marks it as a border. ManualUpdate reports the cell to
 * StrategicViewGlobal.InformCell on its first call and whenever the controlled plane changes, and
 * otherwise runs a light refresh. __UpdatePresentation does the drawing: a forced call tears down
 * every overlay and picks a new base sprite, while an unforced call only adjusts what already
 * exists. UpdateShores builds the eight edge pieces from the tile's neighbour links.
 */
using UnityEngine;
using Gamelogic.Grids;

namespace Gamelogic.Grids{
	public class CellLogic : SpriteCell {

		/// <summary>
		/// Grid coordinate of this cell; UpdateShores reads it to test which neighbouring positions
		/// exist in StrategicViewGlobal.me.Grid.
		/// </summary>
		private RectPoint position;
		public SpriteRenderer myRenderer;
		public WorldTileData referencedTile;
		/// <summary>
		/// Setting the position also asks StrategicViewGlobal to place the cell there, so assign
		/// through the property rather than the field when the cell must move.
		/// </summary>
		public RectPoint Position { 
			get 
			{ 
				return position; 
			} 
			set 
			{ 
				position = value;
				StrategicViewGlobal.me.PutCellInPosition(this, position);
			} 
		}

		/// <summary>
		/// Child renderers are created on demand. Each is null until needed and is reset to null
		/// when destroyed, so the null checks below decide whether to create a renderer or reuse
		/// it.
		/// </summary>
		private SpriteRenderer ArmyIcon;
		private SpriteRenderer PathMarker;
		/// <summary>
		/// The eight edge pieces are named by compass direction. N, E, S and W are straight edges
		/// and the other four are corners, all parented to myRenderer's transform.
		/// </summary>
		private SpriteRenderer NW;
		private SpriteRenderer N;
		private SpriteRenderer NE;
		private SpriteRenderer E;
		private SpriteRenderer SE;
		private SpriteRenderer S;
		private SpriteRenderer SW;
		private SpriteRenderer W;
		private SpriteRenderer ExShadow;

		public CellController myController;
		private SVCityRange CityRange;

		/// <summary>
		/// Set when ReceiveInfo is given no tile. Border cells ignore clicks and hovers and show no
		/// overlays.
		/// </summary>
		private bool border;

		/// <summary>
		/// Highlight changes refresh without forcing, so only the exploration shadow alpha changes
		/// and the current base sprite is kept.
		/// </summary>
		public bool HighlightOn
		{
			get { return highlightOn; }
			set { highlightOn = value; __UpdatePresentation(false); }
		}

		/// <summary>
		/// Unlike HighlightOn, setting Color, FrameIndex or SpriteName forces a full rebuild. That
		/// destroys all overlays and picks a new random base sprite variant.
		/// </summary>
		public override Color Color
		{
			get { return color; }
			set { color = value; __UpdatePresentation(true); }
		}

		public int FrameIndex
		{
			get { return frameIndex; }
			set { frameIndex = value; __UpdatePresentation(true); }
		}

		public string SpriteName
		{
			get { return spriteName; }
			set { spriteName = value; __UpdatePresentation(true); }
		}

		protected SpriteRenderer SpriteRenderer
		{
			get { return myRenderer; } 
		}

		/// <summary>
		/// Reads the bounds of myRenderer's current sprite, so a sprite must be assigned before
		/// this is used.
		/// </summary>
		public override Vector2 Dimensions
		{
			get { return SpriteRenderer.sprite.bounds.size; }
		}

		/// <summary>
		/// Starts the cell unbound with no overlays; everything shown later is built by
		/// __UpdatePresentation.
		/// </summary>
		void Awake(){
			highlightOn = false;
			referencedTile = null;
			ArmyIcon = null;
			PathMarker = null;
			CityRange = null;
			NW = null;
			N = null;
			NE = null;
			E = null;
			SE = null;
			S = null;
			SW = null;
			W = null;
			ExShadow = null;
		}

		void Start(){

			// Hands this cell to its controller in Start, after the Awake step has nulled the
			// overlay fields.
			myController.SetParent(this);
		}

		/// <summary>
		/// Border cells do nothing on click. For other cells the tile is reported to
		/// StrategicViewGlobal, then the cell refreshes without a rebuild.
		/// </summary>
		public override void OnClick (){
			if(!border){
				StrategicViewGlobal.Clicked(referencedTile);
				__UpdatePresentation(false);
			}
		}

		/// <summary>
		/// Ignored for border cells. For other cells the HighlightOn setter triggers the unforced
		/// refresh that changes the shadow alpha.
		/// </summary>
		public void OnHover(bool state){
			if(!border){
				HighlightOn = state;
			}
		}

		/// <summary>
		/// This method only opens a tooltip; a call with show false passes the guards and does
		/// nothing. A null tile is how border cells are detected here.
		/// </summary>
		public void OnTooltip(bool show){
			if(!WorldGlobal.isInitialized)
				return;

			if(!StrategicViewGlobal.IsStrategicView)
				return;

			if(referencedTile == null) //testing if border
				return;

			// The tooltip belongs to the tile's own game object. A tile that has none, or that the
			// current player has not explored, shows nothing.
			if(show && referencedTile.IsExploredByCurrentPlayer && referencedTile.tileGO != null && referencedTile.tileGO.tileTooltip != null)
				referencedTile.tileGO.tileTooltip.OnTooltip(true);
		}

		/// <summary>
		/// firstPass makes the first ManualUpdate report the cell even when the controlled plane
		/// equals the default PlaneType value stored in lastPlane.
		/// </summary>
		bool firstPass = true;
		PlaneType lastPlane = new PlaneType();
		/// <summary>
		/// A plane switch is the only thing after the first call that re-reports the cell. Every
		/// other call does an unforced refresh.
		/// </summary>
		public void ManualUpdate(){
			if(firstPass || lastPlane != WorldMapControl.controledPlane.type){
				firstPass = false;
				lastPlane = WorldMapControl.controledPlane.type;
				StrategicViewGlobal.InformCell(this);
			}else
				__UpdatePresentation(false);
		}

		/// <summary>
		/// Assigning FrameIndex goes through the property, so each branch ends in a forced
		/// __UpdatePresentation, which derives the frame again from the tile.
		/// </summary>
		public void ReceiveInfo(WorldTileData tileData = null){
			if(tileData == null){
				border = true;
				referencedTile = null;
				__UpdatePresentation(true);
			}else{
				referencedTile = tileData;

				// Non-shore tiles use their type's numeric value as the sprite table index. Shore
				// tiles get one index per plane; for example, a shore on EARTH gets 11, and planes
				// not listed fall back to 0.
				if(tileData.Type != WorldTileType.SHORE)
					FrameIndex = (int)tileData.Type;
				else{
					switch(tileData.plane.type){
						case PlaneType.AIR:
							FrameIndex = 10;
							break;
						case PlaneType.EARTH:
							FrameIndex = 11;
							break;
						case PlaneType.FIRE:
							FrameIndex = 9;
							break;
						default:
							FrameIndex = 0;
							break;
					}
				}
			}
		}
		
		/// <summary>
		/// Builds or clears the edge pieces that outline land next to a shore tile. With remove
		/// set, all eight pieces are destroyed first. With no tile the method stops there, which is
		/// how callers clear edges without drawing new ones. forceUpdate picks new sprites for
		/// pieces that already exist.
		/// </summary>
		private void UpdateShores(WorldTileData tileData = null, bool forceUpdate = false, bool remove = false){
			if(remove){
				if(NW != null){ Destroy(NW.gameObject); NW = null; }
				if(N != null){ Destroy(N.gameObject); N = null; }
				if(NE != null){ Destroy(NE.gameObject); NE = null; }
				if(E != null){ Destroy(E.gameObject); E = null; }
				if(SE != null){ Destroy(SE.gameObject); SE = null; }
				if(S != null){ Destroy(S.gameObject); S = null; }
				if(SW != null){ Destroy(SW.gameObject); SW = null; }
				if(W != null){ Destroy(W.gameObject); W = null; }

			}

			if(tileData == null)
				return;

			// Neighbour tiles in the order NW, N, NE, E, SE, S, SW, W. The links are read from
			// referencedTile, not from tileData.
			WorldTileData aux1 = null;
			WorldTileData aux2 = null;
			WorldTileData aux3 = null;
			WorldTileData aux4 = null;
			WorldTileData aux5 = null;
			WorldTileData aux6 = null;
			WorldTileData aux7 = null;
			WorldTileData aux8 = null;

			// Roles of the sprite tables as used below: ST[0] is for a corner with land on both
			// sides, ST[1] for land only on the diagonal, ST[2] for land on one side, and ST[3]
			// for straight edges. Only ST[2] and ST[3] are chosen from at random.
			SpriteTable[] ST = StrategicViewGlobal.me.shoreSprites;
			int SST3length = ST[2].sprites.Length;
			int SST4length = ST[3].sprites.Length;

			// A neighbour stays null when its position lies outside the grid or its link points
			// back to this tile. Null means "no neighbour" rather than water, which changes which
			// corner rule applies below.
			if(StrategicViewGlobal.me.Grid.Contains(this.position + RectPoint.NorthWest)){ aux1 = referencedTile.upLeft; if(aux1 == referencedTile) aux1 = null;}

			if(StrategicViewGlobal.me.Grid.Contains(this.position + RectPoint.North)){ aux2 = referencedTile.up; if(aux2 == referencedTile) aux2 = null;}

			if(StrategicViewGlobal.me.Grid.Contains(this.position + RectPoint.NorthEast)){ aux3 = referencedTile.upRight; if(aux3 == referencedTile) aux3 = null;}

			if(StrategicViewGlobal.me.Grid.Contains(this.position + RectPoint.East)){ aux4 = referencedTile.right; if(aux4 == referencedTile) aux4 = null;}

			if(StrategicViewGlobal.me.Grid.Contains(this.position + RectPoint.SouthEast)){ aux5 = referencedTile.downRight; if(aux5 == referencedTile) aux5 = null;}

			if(StrategicViewGlobal.me.Grid.Contains(this.position + RectPoint.South)){ aux6 = referencedTile.down; if(aux6 == referencedTile) aux6 = null;}

			if(StrategicViewGlobal.me.Grid.Contains(this.position + RectPoint.SouthWest)){ aux7 = referencedTile.downLeft; if(aux7 == referencedTile) aux7 = null;}

			if(StrategicViewGlobal.me.Grid.Contains(this.position + RectPoint.West)){ aux8 = referencedTile.left; if(aux8 == referencedTile) aux8 = null;}

			// Corner pieces take position and scale from the stored transform values but not
			// rotation. Their Z rotation is set on every pass, so one sprite covers every
			// orientation.
			TransformValues aux_transform = null;

			//SINGLE CELLS

			//N
			if(aux2 != null && aux2.IsLand)
			{

				// A straight edge is added when the orthogonal neighbour is land. An existing
				// piece is not removed here when that neighbour stops being land; only a call with
				// remove set clears it.
				if(N == null)
				{
					aux_transform = StrategicViewGlobal.me.sNT;

					// New straight pieces take their full transform, rotation included, from the
					// stored values and get a random ST[3] sprite.
					N = new GameObject().AddComponent<SpriteRenderer>();
					N.transform.parent = myRenderer.transform;
					N.transform.localPosition = aux_transform.pVec;
					N.transform.localRotation = Quaternion.Euler(aux_transform.rVec);
					N.transform.localScale = aux_transform.sVec;
					N.sprite = ST[3].sprites[Random.Range(0,SST4length)];
				}
				// A forced pass picks a new ST[3] sprite for an edge that already exists.
				if(forceUpdate)
					N.sprite = ST[3].sprites[Random.Range(0,SST4length)];
			}

			//E
			if(aux4 != null && aux4.IsLand)
			{
				
				if(E == null){
					aux_transform = StrategicViewGlobal.me.sET;
					
					E = new GameObject().AddComponent<SpriteRenderer>();
					E.transform.parent = myRenderer.transform;
					E.transform.localPosition = aux_transform.pVec;
					E.transform.localRotation = Quaternion.Euler(aux_transform.rVec);
					E.transform.localScale = aux_transform.sVec;
					E.sprite = ST[3].sprites[Random.Range(0,SST4length)];
				}
				if(forceUpdate)
					E.sprite = ST[3].sprites[Random.Range(0,SST4length)];
			}

			//S
			if(aux6 != null && aux6.IsLand)
			{
				if(S == null){
					aux_transform = StrategicViewGlobal.me.sST;
					
					S = new GameObject().AddComponent<SpriteRenderer>();
					S.transform.parent = myRenderer.transform;
					S.transform.localPosition = aux_transform.pVec;
					S.transform.localRotation = Quaternion.Euler(aux_transform.rVec);
					S.transform.localScale = aux_transform.sVec;
					S.sprite = ST[3].sprites[Random.Range(0,SST4length)];
				}

				if(forceUpdate)
					S.sprite = ST[3].sprites[Random.Range(0,SST4length)];

			}

			//W
			if(aux8 != null && aux8.IsLand)
			{
				if(W == null){
					aux_transform = StrategicViewGlobal.me.sWT;
					
					W = new GameObject().AddComponent<SpriteRenderer>();
					W.transform.parent = myRenderer.transform;
					W.transform.localPosition = aux_transform.pVec;
					W.transform.localRotation = Quaternion.Euler(aux_transform.rVec);
					W.transform.localScale = aux_transform.sVec;
					W.sprite = ST[3].sprites[Random.Range(0,SST4length)];
				}
				
				if(forceUpdate)
					W.sprite = ST[3].sprites[Random.Range(0,SST4length)];
			}

			//DOUBLE CELLS

			//NW
			if(aux2 != null)
			{

				// The NW corner needs W and the NW diagonal to exist. Land on W and N uses ST[0]
				// at 0 degrees, W only uses ST[2] at 0, N only uses ST[2] at -90, and diagonal
				// only uses ST[1] at -90. If everything is water, or the diagonal is missing, NW
				// is left as it is.
				if(aux8 != null){
					if(aux1 != null){
						if(aux8.IsLand){
							if(aux2.IsLand){
								if(NW == null)
								{
									aux_transform = StrategicViewGlobal.me.sNWT;
									
									NW = new GameObject().AddComponent<SpriteRenderer>();
									NW.transform.parent = myRenderer.transform;
									NW.transform.localPosition = aux_transform.pVec;
									NW.transform.localScale = aux_transform.sVec;
									NW.sprite = ST[0].sprites[0];
								}
								if(forceUpdate)
									NW.sprite = ST[0].sprites[0];
								
								TransformExtensions.SetLocalRotationZ(NW.transform,0);
							}else{
								if(NW == null)
								{
									aux_transform = StrategicViewGlobal.me.sNWT;
									
									NW = new GameObject().AddComponent<SpriteRenderer>();
									NW.transform.parent = myRenderer.transform;
									NW.transform.localPosition = aux_transform.pVec;
									NW.transform.localScale = aux_transform.sVec;
									NW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
								}
								if(forceUpdate)
									NW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
								
								TransformExtensions.SetLocalRotationZ(NW.transform,0);
							}
						}else if(aux2.IsLand){
							if(NW == null)
							{
								aux_transform = StrategicViewGlobal.me.sNWT;
								
								NW = new GameObject().AddComponent<SpriteRenderer>();
								NW.transform.parent = myRenderer.transform;
								NW.transform.localPosition = aux_transform.pVec;
								NW.transform.localScale = aux_transform.sVec;
								NW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
							}
							if(forceUpdate)
								NW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
							
							TransformExtensions.SetLocalRotationZ(NW.transform,-90);
						}else if(aux1.IsLand){
							if(NW == null)
							{
								aux_transform = StrategicViewGlobal.me.sNWT;
								
								NW = new GameObject().AddComponent<SpriteRenderer>();
								NW.transform.parent = myRenderer.transform;
								NW.transform.localPosition = aux_transform.pVec;
								NW.transform.localScale = aux_transform.sVec;
								NW.sprite = ST[1].sprites[0];
							}
							if(forceUpdate)
								NW.sprite = ST[1].sprites[0];
							
							TransformExtensions.SetLocalRotationZ(NW.transform,-90);
						}
					}
				}else if(aux2.IsLand){
					// With no west neighbour but land to the north, an ST[2] piece is placed at
					// -90, the same as the north-only case.
					if(NW == null)
					{
						aux_transform = StrategicViewGlobal.me.sNWT;
						
						NW = new GameObject().AddComponent<SpriteRenderer>();
						NW.transform.parent = myRenderer.transform;
						NW.transform.localPosition = aux_transform.pVec;
						NW.transform.localScale = aux_transform.sVec;
						NW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					}
					if(forceUpdate)
						NW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					
					TransformExtensions.SetLocalRotationZ(NW.transform,-90);
				}

				//NE
				if(aux4 != null)
				{
					
					// NE needs E and the NE diagonal. Land on E and N uses ST[0] at -90, E only
					// uses ST[2] at 180, N only uses ST[2] at -90, and diagonal only uses ST[1] at
					// 180. For example, water to the east and land to the north give an ST[2]
					// sprite turned -90.
					if(aux3 != null)
					{
						if(aux4.IsLand){
							if(aux2.IsLand){
								if(NE == null)
								{
									aux_transform = StrategicViewGlobal.me.sNET;
									
									NE = new GameObject().AddComponent<SpriteRenderer>();
									NE.transform.parent = myRenderer.transform;
									NE.transform.localPosition = aux_transform.pVec;
									NE.transform.localScale = aux_transform.sVec;
									NE.sprite = ST[0].sprites[0];
								}
								if(forceUpdate)
									NE.sprite = ST[0].sprites[0];
								
								TransformExtensions.SetLocalRotationZ(NE.transform,-90);
							}else{
								if(NE == null)
								{
									aux_transform = StrategicViewGlobal.me.sNET;
									
									NE = new GameObject().AddComponent<SpriteRenderer>();
									NE.transform.parent = myRenderer.transform;
									NE.transform.localPosition = aux_transform.pVec;
									NE.transform.localScale = aux_transform.sVec;
									NE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
								}
								if(forceUpdate)
									NE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
								
								TransformExtensions.SetLocalRotationZ(NE.transform,180);
							}
						}else if(aux2.IsLand){
							if(NE == null)
							{
								aux_transform = StrategicViewGlobal.me.sNET;
								
								NE = new GameObject().AddComponent<SpriteRenderer>();
								NE.transform.parent = myRenderer.transform;
								NE.transform.localPosition = aux_transform.pVec;
								NE.transform.localScale = aux_transform.sVec;
								NE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
							}
							if(forceUpdate)
								NE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
							
							TransformExtensions.SetLocalRotationZ(NE.transform,-90);
						}else if(aux3.IsLand){
							if(NE == null)
							{
								aux_transform = StrategicViewGlobal.me.sNET;
								
								NE = new GameObject().AddComponent<SpriteRenderer>();
								NE.transform.parent = myRenderer.transform;
								NE.transform.localPosition = aux_transform.pVec;
								NE.transform.localScale = aux_transform.sVec;
								NE.sprite = ST[1].sprites[0];
							}
							if(forceUpdate)
								NE.sprite = ST[1].sprites[0];
							
							TransformExtensions.SetLocalRotationZ(NE.transform,180);
						}
					}

				}else if(aux2.IsLand){
					// With no east neighbour, land to the north still gets an ST[2] piece at -90.
					if(NE == null)
					{
						aux_transform = StrategicViewGlobal.me.sNET;
						
						NE = new GameObject().AddComponent<SpriteRenderer>();
						NE.transform.parent = myRenderer.transform;
						NE.transform.localPosition = aux_transform.pVec;
						NE.transform.localScale = aux_transform.sVec;
						NE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					}
					if(forceUpdate)
						NE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					
					TransformExtensions.SetLocalRotationZ(NE.transform,-90);
				}
			}else{
				// With no north neighbour, each top corner reacts only to its side: land to the W
				// gives NW an ST[2] piece at 0, and land to the E gives NE one at 180.
				if(aux8 != null && aux8.IsLand){
					if(NW == null)
					{
						aux_transform = StrategicViewGlobal.me.sNWT;
						
						NW = new GameObject().AddComponent<SpriteRenderer>();
						NW.transform.parent = myRenderer.transform;
						NW.transform.localPosition = aux_transform.pVec;
						NW.transform.localScale = aux_transform.sVec;
						NW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					}
					if(forceUpdate)
						NW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					
					TransformExtensions.SetLocalRotationZ(NW.transform,0);
				}
				if(aux4 != null && aux4.IsLand){
					if(NE == null)
					{
						aux_transform = StrategicViewGlobal.me.sNET;
						
						NE = new GameObject().AddComponent<SpriteRenderer>();
						NE.transform.parent = myRenderer.transform;
						NE.transform.localPosition = aux_transform.pVec;
						NE.transform.localScale = aux_transform.sVec;
						NE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					}
					if(forceUpdate)
						NE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					
					TransformExtensions.SetLocalRotationZ(NE.transform,180);
				}
			}

			//SE
			if(aux6 != null)
			{

				// SE needs E and the SE diagonal. Land on E and S uses ST[0] at 180, E only uses
				// ST[2] at 180, S only uses ST[2] at 90, and diagonal only uses ST[1] at 90.
				if(aux4 != null){
					if(aux5 != null){
						if(aux4.IsLand){
							if(aux6.IsLand){
								if(SE == null)
								{
									aux_transform = StrategicViewGlobal.me.sSET;
									
									SE = new GameObject().AddComponent<SpriteRenderer>();
									SE.transform.parent = myRenderer.transform;
									SE.transform.localPosition = aux_transform.pVec;
									SE.transform.localScale = aux_transform.sVec;
									SE.sprite = ST[0].sprites[0];
								}
								if(forceUpdate)
									SE.sprite = ST[0].sprites[0];
								
								TransformExtensions.SetLocalRotationZ(SE.transform,180);
							}else{
								if(SE == null)
								{
									aux_transform = StrategicViewGlobal.me.sSET;
									
									SE = new GameObject().AddComponent<SpriteRenderer>();
									SE.transform.parent = myRenderer.transform;
									SE.transform.localPosition = aux_transform.pVec;
									SE.transform.localScale = aux_transform.sVec;
									SE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
								}
								if(forceUpdate)
									SE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
								
								TransformExtensions.SetLocalRotationZ(SE.transform,180);
							}
						}else if(aux6.IsLand){
							if(SE == null)
							{
								aux_transform = StrategicViewGlobal.me.sSET;
								
								SE = new GameObject().AddComponent<SpriteRenderer>();
								SE.transform.parent = myRenderer.transform;
								SE.transform.localPosition = aux_transform.pVec;
								SE.transform.localScale = aux_transform.sVec;
								SE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
							}
							if(forceUpdate)
								SE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
							
							TransformExtensions.SetLocalRotationZ(SE.transform,90);
						}else if(aux5.IsLand){
							if(SE == null)
							{
								aux_transform = StrategicViewGlobal.me.sSET;
								
								SE = new GameObject().AddComponent<SpriteRenderer>();
								SE.transform.parent = myRenderer.transform;
								SE.transform.localPosition = aux_transform.pVec;
								SE.transform.localScale = aux_transform.sVec;
								SE.sprite = ST[1].sprites[0];
							}
							if(forceUpdate)
								SE.sprite = ST[1].sprites[0];
							
							TransformExtensions.SetLocalRotationZ(SE.transform,90);
						}
					}
				}else if(aux6.IsLand){
					// With no east neighbour but land to the south, an ST[2] piece is placed at
					// 90.
					if(SE == null)
					{
						aux_transform = StrategicViewGlobal.me.sSET;
						
						SE = new GameObject().AddComponent<SpriteRenderer>();
						SE.transform.parent = myRenderer.transform;
						SE.transform.localPosition = aux_transform.pVec;
						SE.transform.localScale = aux_transform.sVec;
						SE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					}
					if(forceUpdate)
						SE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					
					TransformExtensions.SetLocalRotationZ(SE.transform,90);
				}

				//SW
				if(aux8 != null)
				{
					// SW needs W and the SW diagonal. Land on W and S uses ST[0] at 90, W only
					// uses ST[2] at 0, S only uses ST[2] at 90, and diagonal only uses ST[1] at 0.
					if(aux7 != null)
					{
						if(aux8.IsLand){
							if(aux6.IsLand){
								if(SW == null)
								{
									aux_transform = StrategicViewGlobal.me.sSWT;
									
									SW = new GameObject().AddComponent<SpriteRenderer>();
									SW.transform.parent = myRenderer.transform;
									SW.transform.localPosition = aux_transform.pVec;
									SW.transform.localScale = aux_transform.sVec;
									SW.sprite = ST[0].sprites[0];
								}
								if(forceUpdate)
									SW.sprite = ST[0].sprites[0];
								
								TransformExtensions.SetLocalRotationZ(SW.transform,90);
							}else{
								if(SW == null)
								{
									aux_transform = StrategicViewGlobal.me.sSWT;
									
									SW = new GameObject().AddComponent<SpriteRenderer>();
									SW.transform.parent = myRenderer.transform;
									SW.transform.localPosition = aux_transform.pVec;
									SW.transform.localScale = aux_transform.sVec;
									SW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
								}
								if(forceUpdate)
									SW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
								
								TransformExtensions.SetLocalRotationZ(SW.transform,0);
							}
						}else if(aux6.IsLand){
							if(SW == null)
							{
								aux_transform = StrategicViewGlobal.me.sSWT;
								
								SW = new GameObject().AddComponent<SpriteRenderer>();
								SW.transform.parent = myRenderer.transform;
								SW.transform.localPosition = aux_transform.pVec;
								SW.transform.localScale = aux_transform.sVec;
								SW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
							}
							if(forceUpdate)
								SW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
							
							TransformExtensions.SetLocalRotationZ(SW.transform,90);
						}else if(aux7.IsLand){
							if(SW == null)
							{
								aux_transform = StrategicViewGlobal.me.sSWT;
								
								SW = new GameObject().AddComponent<SpriteRenderer>();
								SW.transform.parent = myRenderer.transform;
								SW.transform.localPosition = aux_transform.pVec;
								SW.transform.localScale = aux_transform.sVec;
								SW.sprite = ST[1].sprites[0];
							}
							if(forceUpdate)
								SW.sprite = ST[1].sprites[0];
							
							TransformExtensions.SetLocalRotationZ(SW.transform,0);
						}
					}
				}else if(aux6.IsLand){
					// With no west neighbour, land to the south gives SW an ST[2] piece rotated
					// -90.
					if(SW == null)
					{
						aux_transform = StrategicViewGlobal.me.sSWT;
						
						SW = new GameObject().AddComponent<SpriteRenderer>();
						SW.transform.parent = myRenderer.transform;
						SW.transform.localPosition = aux_transform.pVec;
						SW.transform.localScale = aux_transform.sVec;
						SW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					}
					if(forceUpdate)
						SW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					
					TransformExtensions.SetLocalRotationZ(SW.transform,-90);
				}
			}else{
				// With no south neighbour, land to the E gives SE an ST[2] piece at 180, and land
				// to the W gives SW one at 0.
				if(aux4 != null && aux4.IsLand){
					if(SE == null)
					{
						aux_transform = StrategicViewGlobal.me.sSET;
						
						SE = new GameObject().AddComponent<SpriteRenderer>();
						SE.transform.parent = myRenderer.transform;
						SE.transform.localPosition = aux_transform.pVec;
						SE.transform.localScale = aux_transform.sVec;
						SE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					}
					if(forceUpdate)
						SE.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					
					TransformExtensions.SetLocalRotationZ(SE.transform,180);
				}
				
				if(aux8 != null && aux8.IsLand){
					if(SW == null)
					{
						aux_transform = StrategicViewGlobal.me.sSWT;
						
						SW = new GameObject().AddComponent<SpriteRenderer>();
						SW.transform.parent = myRenderer.transform;
						SW.transform.localPosition = aux_transform.pVec;
						SW.transform.localScale = aux_transform.sVec;
						SW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					}
					if(forceUpdate)
						SW.sprite = ST[2].sprites[Random.Range(0,SST3length)];
					
					TransformExtensions.SetLocalRotationZ(SW.transform,0);
				}
			}


			//Change sorting order
			if(NW != null){NW.sortingOrder = 1; NW.gameObject.layer = LayerMask.NameToLayer("StrategicView");}
			// Every existing edge piece, NW included, gets sorting order 1 and the StrategicView
			// layer on each pass. That keeps edges below the army icon (3) and the exploration
			// shadow (4).
			if(N != null){N.sortingOrder = 1; N.gameObject.layer = LayerMask.NameToLayer("StrategicView");}
			if(NE != null){NE.sortingOrder = 1; NE.gameObject.layer = LayerMask.NameToLayer("StrategicView");}
			if(E != null){E.sortingOrder = 1; E.gameObject.layer = LayerMask.NameToLayer("StrategicView");}
			if(SE != null){SE.sortingOrder = 1; SE.gameObject.layer = LayerMask.NameToLayer("StrategicView");}
			if(S != null){S.sortingOrder = 1; S.gameObject.layer = LayerMask.NameToLayer("StrategicView");}
			if(SW != null){SW.sortingOrder = 1; SW.gameObject.layer = LayerMask.NameToLayer("StrategicView");}
			if(W != null){W.sortingOrder = 1; W.gameObject.layer = LayerMask.NameToLayer("StrategicView");}

		}

		/// <summary>
		/// Refreshes what the cell shows. A forced call wipes every overlay and edge and resets
		/// frameIndex to 8, rebuilds from the tile, then picks a new random base sprite. An
		/// unforced call keeps the base sprite and only adjusts the shadow alpha, the army icon,
		/// the city ring and missing edges.
		/// </summary>
		public override void __UpdatePresentation(bool forceUpdate){

			if(forceUpdate){
				if(ArmyIcon != null){ Destroy(ArmyIcon.gameObject); 	ArmyIcon = null;}
				if(PathMarker != null){ Destroy(PathMarker.gameObject); 	PathMarker = null;}
				if(ExShadow != null){ Destroy(ExShadow.gameObject); 	ExShadow = null;}
				if(CityRange != null){ Destroy(CityRange.gameObject); 	CityRange = null;}

				UpdateShores(null, false, true);
				// 8 is the same frame the unexplored and border branches below use. It stays
				// unless an explored tile sets another.
				frameIndex = 8;

			}




			Sprite[] aux;

			if(!border){
				if(referencedTile != null){
					// On a forced pass, explored tiles derive the frame index as ReceiveInfo does.
					// The field is written directly, so no nested refresh is triggered.
					if(referencedTile.IsExploredByCurrentPlayer){

						//Set base sprite
						if(forceUpdate){
							if(referencedTile.Type != WorldTileType.SHORE){
								UpdateShores(null, false, true);
								frameIndex = (int)referencedTile.Type;
							}else{
								switch(referencedTile.plane.type){
									case PlaneType.AIR:
										frameIndex = 10;
										break;
									case PlaneType.EARTH:
										frameIndex = 11;
										break;
									case PlaneType.FIRE:
										frameIndex = 9;
										break;
									default:
										frameIndex = 0;
										break;
								}
							}
						}


						// The shadow is created once and afterwards only recoloured; its alpha
						// encodes visibility and hover.
						if(ExShadow == null){
							ExShadow = new GameObject().AddComponent<SpriteRenderer>();
							ExShadow.gameObject.layer = LayerMask.NameToLayer("StrategicView");
							ExShadow.name = "ExplorationShadow";
							ExShadow.transform.parent = transform;
							ExShadow.transform.localPosition = Vector3.zero;
							ExShadow.transform.localRotation = Quaternion.identity;
							ExShadow.transform.localScale = Vector3.one;
							ExShadow.sortingOrder = 4;
							ExShadow.sprite = StrategicViewGlobal.me.expShadow;
							ExShadow.color = new Color(1,1,1,0.48f);
						}

						// Alpha values: visible and hovered 0, visible 0.08, not visible but
						// hovered 0.40, not visible 0.48. Hovering lowers the alpha by 0.08 in
						// both states.
						if(referencedTile.IsVisibleByCurrentPlayer){
							if(HighlightOn)
								ExShadow.color = new Color(1,1,1,0f);
							else
								ExShadow.color = new Color(1,1,1,0.08f);

						}else if(HighlightOn)
							ExShadow.color = new Color(1,1,1,0.40f);
						else
							ExShadow.color = new Color(1,1,1,0.48f);


						// Only shore tiles draw edges. For other types the call has no tile and
						// remove is false, so it returns at once.
						if(referencedTile.Type == WorldTileType.SHORE){
							UpdateShores(referencedTile, forceUpdate, false);
						}else{
							bool updateShores = forceUpdate;
							UpdateShores(null, updateShores, false);
						}

						// An army icon, once made, is removed only by a forced pass, the
						// unexplored or border clearing, or _Hide.
						if(referencedTile.army != null && ArmyIcon == null){
							ArmyIcon = new GameObject().AddComponent<SpriteRenderer>();
							ArmyIcon.gameObject.layer = LayerMask.NameToLayer("StrategicView");
							ArmyIcon.name = "ArmyIcon";
							ArmyIcon.transform.parent = transform;
							ArmyIcon.transform.localPosition = StrategicViewGlobal.me.armyMarkerT.pVec;
							ArmyIcon.transform.localRotation = Quaternion.identity;
							ArmyIcon.transform.localScale = StrategicViewGlobal.me.armyMarkerT.sVec;
							ArmyIcon.sortingOrder = 3;
							ArmyIcon.sprite = StrategicViewGlobal.me.armyIcon;
							ArmyIcon.color = new Color(1,1,1,1);

						}

						// The city ring is tinted with the capturing faction's colour on every
						// pass, so ownership changes show without a rebuild. It is destroyed once
						// the tile no longer holds a city.
						if(referencedTile.worldFeature != null && referencedTile.worldFeature.IsCity && referencedTile.IsExploredByCurrentPlayer){
							if(CityRange == null){
								CityRange = Instantiate(StrategicViewGlobal.me.cityRange) as SVCityRange;
								CityRange.transform.parent = transform;
								CityRange.transform.localPosition = Vector3.zero;
								CityRange.transform.localRotation = Quaternion.identity;
								CityRange.transform.localScale = Vector3.one;

								CityRange.Range.color = referencedTile.worldFeature.CapturedBy.factionColor;
								CityRange.CityIcon.color = referencedTile.worldFeature.CapturedBy.factionColor;

							}else{
									
									CityRange.Range.color = referencedTile.worldFeature.CapturedBy.factionColor;
									CityRange.CityIcon.color = referencedTile.worldFeature.CapturedBy.factionColor;
									
							}
						}else if(CityRange != null){ //Destroy when required

							Destroy(CityRange.gameObject);
							CityRange = null;
						}
					}else{
						// Tile not explored by the current player: all overlays and edges are
						// removed and the frame falls back to 8.
						if(ArmyIcon != null){ Destroy(ArmyIcon.gameObject); 	ArmyIcon = null;}
						if(PathMarker != null){ Destroy(PathMarker.gameObject); 	PathMarker = null;}
						if(ExShadow != null){ Destroy(ExShadow.gameObject); 	ExShadow = null;}
						if(CityRange != null){ Destroy(CityRange.gameObject); 	CityRange = null;}

						UpdateShores(null, false, true);
						frameIndex = 8;
					}
				}else{
					// Non-border cell with no tile: clear everything, ask StrategicViewGlobal to
					// report the cell again, and return before the base sprite is touched.
					if(ArmyIcon != null){ Destroy(ArmyIcon.gameObject); 	ArmyIcon = null;}
					if(PathMarker != null){ Destroy(PathMarker.gameObject); 	PathMarker = null;}
					if(ExShadow != null){ Destroy(ExShadow.gameObject); 	ExShadow = null;}
					if(CityRange != null){ Destroy(CityRange.gameObject); 	CityRange = null;}
					
					UpdateShores(null, false, true);
					StrategicViewGlobal.InformCell(this);
					return;
				}
			}else if(!forceUpdate){
				// Border cells clear overlays on unforced passes. On a forced pass the top block
				// has already cleared them and set frame 8, so a border cell gets a random sprite
				// from table 8.
				if(ArmyIcon != null){ Destroy(ArmyIcon.gameObject); 	ArmyIcon = null;}
				if(PathMarker != null){ Destroy(PathMarker.gameObject); 	PathMarker = null;}
				if(ExShadow != null){ Destroy(ExShadow.gameObject); 	ExShadow = null;}
				if(CityRange != null){ Destroy(CityRange.gameObject); 	CityRange = null;}
				
				UpdateShores(null, false, true);
				frameIndex = 8;
			}


			// The base sprite changes only on forced passes and only for indices 0 to 11. For
			// example, a shore on the FIRE plane has index 9, so one of sprites[9].sprites is
			// chosen at random.
			if(FrameIndex < 12 && forceUpdate){
				aux = StrategicViewGlobal.me.sprites[frameIndex].sprites;
				SpriteRenderer.sprite = aux[Random.Range(0, aux.Length)];
			}
		}

		/// <summary>
		/// Removes every overlay and edge piece but leaves the base sprite and frame index as they
		/// are. A later __UpdatePresentation call rebuilds what is needed.
		/// </summary>
		public void _Hide(){
			if(ArmyIcon != null){ Destroy(ArmyIcon.gameObject); 	ArmyIcon = null;}
			if(PathMarker != null){ Destroy(PathMarker.gameObject); 	PathMarker = null;}
			if(ExShadow != null){ Destroy(ExShadow.gameObject); 	ExShadow = null;}
			if(CityRange != null){ Destroy(CityRange.gameObject); 	CityRange = null;}

			UpdateShores(null, false, true);
		}

	}
}
