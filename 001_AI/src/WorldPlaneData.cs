/*
 * Holds one world plane: a width × height grid of tiles with its patches, the materials, textures
 * and scene parents used to show it, and the pathfinding graph over its tiles. Assigning WrapMode
 * rebuilds every tile's eight neighbour links, either wrapping them to the opposite edge or
 * pointing them back at the tile, and then marks sea tiles that border land as coast. Most of the
 * rest depends on those links: SetGroundVerticesHeight blends corner heights across them, the
 * graph builders add one connection per distinct neighbour, and GetDefaultRoad searches that
 * graph. WrapMode therefore has to be set once tiles exist and before Graph, vertex heights or
 * roads are used. The current patch indices drive PathOffset, which moves the river and ambient
 * parents, and Clear tears the plane down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Pathfinding;
using System.Linq;

/// <summary>
/// The members below assume tiles holds width × height non-null entries, each with a graphNode, and
/// that WrapMode has been assigned so every neighbour link of every tile is non-null.
/// </summary>
public class WorldPlaneData
    {
        /// <summary>
        /// Backing field for WrapMode. Writing it directly skips the neighbour rebuild and the
        /// coast pass, and the vertex height code reads this field directly.
        /// </summary>
        private PlaneWrapMode wrapMode;
        public PlaneType type;

        /// <summary>
        /// Backing field for Graph. Clear sets it to null without touching the tiles' graph nodes.
        /// </summary>
        private Pathfinding.PointGraph graph;
        public WorldPatchData[,] patches;
        /// <summary>
        /// Indexed [x, y] with x in 0..width-1 and y in 0..height-1. In every neighbour assignment
        /// y + 1 is the up direction and x + 1 is right.
        /// </summary>
        public WorldTileData[,] tiles;

        public int width;
        public int height;
        /// <summary>
        /// patchCountX and patchCountY divide width and height in PathOffset with integer division,
        /// so a zero here makes PathOffset throw DivideByZeroException.
        /// </summary>
        public int patchCountX;
        public int patchCountY;
        private int currentPatchX;
        private int currentPatchY;

        //Exploring
        public bool isExploredByPlayer;

        //Colors info about map
        public int id;
        public int seed;
        /// <summary>
        /// Destroyed by Clear together with infoTex2 and every minimap texture.
        /// </summary>
        public Texture2D infoTex1;
        public Texture2D infoTex2;

        //creation related
        public PlaneCreationInfo graphicsInfo;
        public TerrainTypesGenerationInfo generatorInfo;
        public MapGenerationType generationType;
        //How many lands should be generated, 30% means that 30% of all planes 
        //will be lands and the rest 70% are sea
        public int landCoverage;

        //Magic spirit manapool generation guide
        //For each race it stores information about the tiles that will spawn mana (good tiles for spawning)
        public Dictionary<FactionRace, List<WorldTileData>> goodStartPoints;

        public Material groundMaterial;
        public Material coastMaterial;
        public Material riverMaterial;

        /// <summary>
        /// contentParent and riversParent are switched off by HidePlane and on by ShowPlane.
        /// ambientParent is never toggled here; it is only moved, by UpdateAmbientsPositions.
        /// </summary>
        public GameObject contentParent;
        public GameObject riversParent;
        public GameObject ambientParent;
        //How many tiles with PlaneType.SEA there are. (value is updated after plane is generated)
        public int seaTileCount = 0;

        //Minimap data
        public Texture2D[] miniMap;

        //Trees data
        public Mesh[] treesMeshGenISO;
        public Mesh[] treesMeshGenTD;
        public Texture2D treesTextureGenISO;
        public Texture2D treesTextureGenTD;
        public Material treesMaterialGenISO;
        public Material treesMaterialGenTD;

        public List<PermanentCombatEnchantmentTemplate> CombatEnchantmentsToCast = new List<PermanentCombatEnchantmentTemplate>();
        /// <summary>
        /// One slot per value of PlaneFlagEnum, sized when the object is created.
        /// </summary>
        public int[] planeFlags = new int[Enum.GetValues(typeof(PlaneFlagEnum)).Length];

        public Vector3 cameraPosition = Vector3.zero;
        /// <summary>
        /// Clear destroys each river's meshes before emptying this list.
        /// </summary>
        public List<WorldRiver> rivers = new List<WorldRiver>();
        public List<WFCity> cities = new List<WFCity>();

        public PlaneWrapMode WrapMode
        {
            get
            {
                return this.wrapMode;
            }
            set
            {
                // Stored before any link is rebuilt because the edge switch below reads the field,
                // not the property.
                this.wrapMode = value;
                // Every tile is visited, so tiles must hold entries for the full width × height.
                // The edge passes below index x + 1, x - 1 and height - 2, which needs width and
                // height of at least 2.
                for (int x = 0; x < width; ++x)
                {
                    for (int y = 0; y < height; ++y)
                    {
                        tiles[x, y].ClearNeighbours();
                    }
                }

                // Interior tiles get all eight links directly. For example, tile (3, 5) gets left
                // (2, 5), upRight (4, 6) and downLeft (2, 4). Rows 0 and height-1 and columns 0
                // and width-1 are skipped here because some of their neighbours fall outside the
                // array.
                for (int x = 1; x < width - 1; ++x)//ignore -1
                {
                    for (int y = 1; y < height - 1; ++y)
                    {
                        WorldTileData tile = tiles[x, y];
                        tile.left = tiles[x - 1, y];
                        tile.upLeft = tiles[x - 1, y + 1];
                        tile.up = tiles[x, y + 1];
                        tile.upRight = tiles[x + 1, y + 1];
                        tile.right = tiles[x + 1, y];
                        tile.downRight = tiles[x + 1, y - 1];
                        tile.down = tiles[x, y - 1];
                        tile.downLeft = tiles[x - 1, y - 1];
                    }
                }

                // Bottom and top rows get only the links that stay inside the grid: corners get
                // three and the other tiles five. The links pointing off the grid are left to the
                // wrap switch below.
                for (int x = 0; x < width; ++x)
                {
                    if (x == 0)
                    {
                        tiles[x, 0].right = tiles[x + 1, 0];
                        tiles[x, 0].upRight = tiles[x + 1, 1];
                        tiles[x, 0].up = tiles[x, 1];

                        tiles[x, height - 1].right = tiles[x + 1, height - 1];
                        tiles[x, height - 1].down = tiles[x, height - 2];
                        tiles[x, height - 1].downRight = tiles[x + 1, height - 2];
                    }
                    else if (x == width - 1)
                    {
                        tiles[x, 0].left = tiles[x - 1, 0];
                        tiles[x, 0].upLeft = tiles[x - 1, 1];
                        tiles[x, 0].up = tiles[x, 1];

                        tiles[x, height - 1].left = tiles[x - 1, height - 1];
                        tiles[x, height - 1].downLeft = tiles[x - 1, height - 2];
                        tiles[x, height - 1].down = tiles[x, height - 2];
                    }
                    else
                    {
                        tiles[x, 0].left = tiles[x - 1, 0];
                        tiles[x, 0].upLeft = tiles[x - 1, 1];
                        tiles[x, 0].up = tiles[x, 1];
                        tiles[x, 0].upRight = tiles[x + 1, 1];
                        tiles[x, 0].right = tiles[x + 1, 0];

                        tiles[x, height - 1].left = tiles[x - 1, height - 1];
                        tiles[x, height - 1].downLeft = tiles[x - 1, height - 2];
                        tiles[x, height - 1].down = tiles[x, height - 2];
                        tiles[x, height - 1].downRight = tiles[x + 1, height - 2];
                        tiles[x, height - 1].right = tiles[x + 1, height - 1];
                    }
                }

                // Middle tiles of the left and right columns get their five in-grid links; the
                // corners were handled by the row pass above.
                for (int y = 1; y < height - 1; ++y)
                {
                    tiles[0, y].up = tiles[0, y + 1];
                    tiles[0, y].upRight = tiles[1, y + 1];
                    tiles[0, y].right = tiles[1, y];
                    tiles[0, y].downRight = tiles[1, y - 1];
                    tiles[0, y].down = tiles[0, y - 1];

                    tiles[width - 1, y].up = tiles[width - 1, y + 1];
                    tiles[width - 1, y].upLeft = tiles[width - 2, y + 1];
                    tiles[width - 1, y].left = tiles[width - 2, y];
                    tiles[width - 1, y].downLeft = tiles[width - 2, y - 1];
                    tiles[width - 1, y].down = tiles[width - 1, y - 1];
                }

                // The switch writes the off-grid links. A link that points back at the tile itself
                // stands for no neighbour: the graph builders skip any direction whose neighbour
                // equals the tile.
                switch (wrapMode)
                {
                    // NONE: the off-grid links on all four sides point back at the tile. Pathing
                    // therefore stops at the edges, and height blending reuses the tile's own
                    // corners there.
                    case PlaneWrapMode.NONE:

                        for (int x = 0; x < width; ++x)
                        {
                            tiles[x, 0].down = tiles[x, 0];
                            tiles[x, 0].downLeft = tiles[x, 0];
                            tiles[x, 0].downRight = tiles[x, 0];
                            tiles[x, height - 1].up = tiles[x, height - 1];
                            tiles[x, height - 1].upLeft = tiles[x, height - 1];
                            tiles[x, height - 1].upRight = tiles[x, height - 1];

                            if (x == 0)
                            {
                                tiles[x, 0].left = tiles[x, 0];
                                tiles[x, height - 1].left = tiles[x, height - 1];
                            }
                            if (x == width - 1)
                            {
                                tiles[x, 0].right = tiles[x, 0];
                                tiles[x, height - 1].right = tiles[x, height - 1];
                            }
                        }

                        // Left and right columns, corners included, get their three outward-facing
                        // links pointed at themselves.
                        for (int y = 0; y < height; ++y)
                        {
                            tiles[0, y].left = tiles[0, y];
                            tiles[0, y].downLeft = tiles[0, y];
                            tiles[0, y].upLeft = tiles[0, y];

                            tiles[width - 1, y].right = tiles[width - 1, y];
                            tiles[width - 1, y].downRight = tiles[width - 1, y];
                            tiles[width - 1, y].upRight = tiles[width - 1, y];

                            if (y == 0)
                            {
                                tiles[0, y].down = tiles[0, y];
                                tiles[width - 1, y].down = tiles[width - 1, y];
                            }
                            if (y == height - 1)
                            {
                                tiles[0, y].up = tiles[0, y];
                                tiles[width - 1, y].up = tiles[width - 1, y];
                            }
                        }

                        break;
                    // LEFT_RIGHT: column 0 links leftward to column width-1, and column width-1
                    // links rightward to column 0. The down link of row 0 and the up link of row
                    // height-1 point at the tile itself. With width 10, tile (0, 4) gets left (9,
                    // 4), upLeft (9, 5) and downLeft (9, 3).
                    case PlaneWrapMode.LEFT_RIGHT:

                        for (int x = 0; x < width; ++x)
                        {
                            if(x == 0)
                            {
                                tiles[x, 0].left = tiles[width - 1, 0];
                                tiles[x, 0].upLeft = tiles[width - 1, 1];
                                tiles[x, 0].down = tiles[x, 0];
                                tiles[x, 0].downLeft = tiles[x, 0];
                                tiles[x, 0].downRight = tiles[x + 1, 0];

                                tiles[x, height - 1].left = tiles[width - 1, height - 1];
                                tiles[x, height - 1].downLeft = tiles[width - 1, height - 2];
                                tiles[x, height - 1].up = tiles[x, height - 1];
                                tiles[x, height - 1].upLeft = tiles[x, height - 1];
                                tiles[x, height - 1].upRight = tiles[x, height - 1];
                            }
                            else if (x == width - 1)
                            {
                                tiles[x, 0].right = tiles[0, 0];
                                tiles[x, 0].upRight = tiles[0, 1];
                                tiles[x, 0].down = tiles[x, 0];
                                tiles[x, 0].downLeft = tiles[x, 0];
                                tiles[x, 0].downRight = tiles[x, 0];

                                tiles[x, height - 1].right = tiles[0, height - 1];
                                tiles[x, height - 1].downRight = tiles[0, height - 2];
                                tiles[x, height - 1].up = tiles[x, height - 1];
                                tiles[x, height - 1].upLeft = tiles[x, height - 1];
                                tiles[x, height - 1].upRight = tiles[x, height - 1];
                            }
                            else
                            {
                                tiles[x, 0].down = tiles[x, 0];
                                tiles[x, 0].downLeft = tiles[x, 0];
                                tiles[x, 0].downRight = tiles[x, 0];

                                tiles[x, height - 1].up = tiles[x, height - 1];
                                tiles[x, height - 1].upLeft = tiles[x, height - 1];
                                tiles[x, height - 1].upRight = tiles[x, height - 1];
                            }
                        }

                        // Middle rows of the two edge columns get their wrapped horizontal and
                        // diagonal links.
                        for (int y = 1; y < height - 1; ++y)
                        {
                            tiles[0, y].left = tiles[width - 1, y];
                            tiles[0, y].downLeft = tiles[width - 1, y - 1];
                            tiles[0, y].upLeft = tiles[width - 1, y + 1];

                            tiles[width - 1, y].right = tiles[0, y];
                            tiles[width - 1, y].downRight = tiles[0, y - 1];
                            tiles[width - 1, y].upRight = tiles[0, y + 1];
                        }

                        break;
                    // TOP_BOTTOM: row 0 links downward to row height-1, and row height-1 links
                    // upward to row 0. Column 0's left link and column width-1's right link point
                    // at the tile itself. With height 8, tile (3, 0) gets down (3, 7), downLeft
                    // (2, 7) and downRight (4, 7).
                    case PlaneWrapMode.TOP_BOTTOM:
                        for (int x = 0; x < width; ++x)
                        {
                            if (x == 0)
                            {
                                tiles[x, 0].left = tiles[x, 0];
                                tiles[x, 0].upLeft = tiles[x, 1];
                                tiles[x, 0].down = tiles[x, height - 1];
                                tiles[x, 0].downLeft = tiles[x, height - 1];
                                tiles[x, 0].downRight = tiles[x + 1, height - 1];

                                tiles[x, height - 1].left = tiles[x, height - 1];
                                tiles[x, height - 1].downLeft = tiles[x, height - 2];
                                tiles[x, height - 1].up = tiles[x, 0];
                                tiles[x, height - 1].upLeft = tiles[x, 0];
                                tiles[x, height - 1].upRight = tiles[x + 1, 0];
                            }
                            else if (x == width - 1)
                            {
                                tiles[x, 0].right = tiles[x, 0];
                                tiles[x, 0].upRight = tiles[x, height - 1];
                                tiles[x, 0].down = tiles[x, height - 1];
                                tiles[x, 0].downLeft = tiles[x - 1, height - 1];
                                tiles[x, 0].downRight = tiles[x, height - 1];

                                tiles[x, height - 1].right = tiles[x, height - 1];
                                tiles[x, height - 1].downRight = tiles[x, height - 2];
                                tiles[x, height - 1].up = tiles[x, 0];
                                tiles[x, height - 1].upLeft = tiles[x - 1, 0];
                                tiles[x, height - 1].upRight = tiles[x, 0];
                            }
                            else
                            {
                                tiles[x, 0].down = tiles[x, height - 1];
                                tiles[x, 0].downLeft = tiles[x - 1, height - 1];
                                tiles[x, 0].downRight = tiles[x + 1, height - 1];

                                tiles[x, height - 1].up = tiles[x, 0];
                                tiles[x, height - 1].upLeft = tiles[x - 1, 0];
                                tiles[x, height - 1].upRight = tiles[x + 1, 0];
                            }
                        }

                        // Middle rows of the edge columns keep their outer side pointed at
                        // themselves, because only the vertical direction wraps in this mode.
                        for (int y = 1; y < height - 1; ++y)
                        {
                            tiles[0, y].left = tiles[0, y];
                            tiles[0, y].downLeft = tiles[0, y - 1];
                            tiles[0, y].upLeft = tiles[0, y + 1];

                            tiles[width - 1, y].right = tiles[width - 1, y];
                            tiles[width - 1, y].downRight = tiles[width - 1, y - 1];
                            tiles[width - 1, y].upRight = tiles[width - 1, y + 1];
                        }


                        break;
                    // BOTH: horizontal and vertical links both wrap, so the four corners meet
                    // diagonally. With width 10 and height 8, tile (0, 0) gets left (9, 0), down
                    // (0, 7) and downLeft (9, 7).
                    case PlaneWrapMode.BOTH:
                        for (int x = 0; x < width; ++x)
                        {
                            if (x == 0)
                            {
                                tiles[x, 0].left = tiles[width - 1, 0];
                                tiles[x, 0].upLeft = tiles[width - 1, 1];
                                tiles[x, 0].down = tiles[x, height - 1];
                                tiles[x, 0].downLeft = tiles[width - 1, height - 1];
                                tiles[x, 0].downRight = tiles[x + 1, height - 1];

                                tiles[x, height - 1].left = tiles[width - 1, height - 1];
                                tiles[x, height - 1].downLeft = tiles[width - 1, height - 2];
                                tiles[x, height - 1].up = tiles[x, 0];
                                tiles[x, height - 1].upLeft = tiles[width - 1, 0];
                                tiles[x, height - 1].upRight = tiles[x + 1, 0];
                            }
                            else if (x == width - 1)
                            {
                                tiles[x, 0].right = tiles[0, 0];
                                tiles[x, 0].upRight = tiles[0, height - 1];
                                tiles[x, 0].down = tiles[x, height - 1];
                                tiles[x, 0].downLeft = tiles[x - 1, height - 1];
                                tiles[x, 0].downRight = tiles[0, height - 1];

                                tiles[x, height - 1].right = tiles[0, height - 1];
                                tiles[x, height - 1].downRight = tiles[0, height - 2];
                                tiles[x, height - 1].up = tiles[x, 0];
                                tiles[x, height - 1].upLeft = tiles[x - 1, 0];
                                tiles[x, height - 1].upRight = tiles[0, 0];
                            }
                            else
                            {
                                tiles[x, 0].down = tiles[x, height - 1];
                                tiles[x, 0].downLeft = tiles[x - 1, height - 1];
                                tiles[x, 0].downRight = tiles[x + 1, height - 1];

                                tiles[x, height - 1].up = tiles[x, 0];
                                tiles[x, height - 1].upLeft = tiles[x - 1, 0];
                                tiles[x, height - 1].upRight = tiles[x + 1, 0];
                            }
                        }

                        // Middle rows of the edge columns wrap horizontally, as in LEFT_RIGHT.
                        for (int y = 1; y < height - 1; ++y)
                        {
                            tiles[0, y].left = tiles[width - 1, y];
                            tiles[0, y].downLeft = tiles[width - 1, y - 1];
                            tiles[0, y].upLeft = tiles[width - 1, y + 1];

                            tiles[width - 1, y].right = tiles[0, y];
                            tiles[width - 1, y].downRight = tiles[0, y - 1];
                            tiles[width - 1, y].upRight = tiles[0, y + 1];
                        }

                        break;
                }

                // Coast pass: a sea tile becomes coast when any tile in its Neighbours8 is land,
                // and the break stops at the first land tile found. It runs after every link has
                // been written. It sets IsCoast to true and never back to false.
                for (int x = 0; x < width; ++x)
                {
                    for (int y = 0; y < height; ++y)
                    {
                        WorldTileData tile = tiles[x, y];
                        if (tile.IsSea == true)
                        {
                            foreach (WorldTileData n in tile.Neighbours8)
                            {
                                if (n.IsLand == true)
                                {
                                    tile.IsCoast = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Assigning the graph wipes every tile node's connections and costs, then adds eight-way
        /// connections for each tile. Tile neighbour links and graph nodes must already exist at
        /// that point.
        /// </summary>
        public Pathfinding.PointGraph Graph
        {
            get
            {
                return this.graph;
            }
            set
            {
                this.graph = value;
                RemoveGraphConnections();
                CreateGraphConnections8();
            }
        }
        /// <summary>
        /// Setting either patch index moves the river and ambient parents to the new PathOffset at
        /// once. Setting X and then Y moves them twice and ends at the offset for both values.
        /// </summary>
        public int CurrentPatchX
        {
            get
            {
                return this.currentPatchX;
            }
            set
            {
                this.currentPatchX = value;
                //update dynamic stuff here!
                this.UpdateRiversPositions();
                this.UpdateAmbientsPositions();
                
            }
        }
        public int CurrentPatchY
        {
            get
            {
                return this.currentPatchY;
            }
            set
            {
                this.currentPatchY = value;
                //update dynamic stuff here!
                this.UpdateRiversPositions();
                this.UpdateAmbientsPositions();
            }
        }
        /// <summary>
        /// Shifts content by whole patches, opposite to the current patch. Patch size is width /
        /// patchCountX in integer arithmetic: width 40, patchCountX 4 and currentPatchX 2 give x =
        /// -20, and width 42 would still give a patch size of 10. The object initializer leaves y
        /// at 0.
        /// </summary>
        public Vector3 PathOffset
        {
            get
            {
                return new Vector3
                {
                    x = -this.currentPatchX * (this.width / this.patchCountX),
                    z = -this.currentPatchY * (this.height / this.patchCountY)
                };
            }
        }

        //Other variables related to plane

        public int LandTileCount
        {
            // Counts every non-sea tile, so it is only accurate after seaTileCount has been
            // updated. A 50 × 40 plane with 1400 sea tiles gives 600.
            get
            {
                return width * height - seaTileCount;
            }
        }
        /// <summary>
        /// Returns a fraction in 0..1, not a percent: 600 land tiles out of 2000 gives 0.3. The
        /// float casts keep the division from truncating to 0. A zero-size plane gives NaN.
        /// </summary>
        public float LandPercentage
        {
            get
            {
                return (float)(width * height - seaTileCount) / (float)(width * height);
            }
        }

        #region Prepare for destruction
        /// <summary>
        /// Tears the plane down. It destroys river meshes, both info textures and the minimap
        /// textures, drops the graph and generation info, and unlinks every tile. miniMap and tiles
        /// are dereferenced without a null check, so Clear expects a fully built plane, and a
        /// second call throws at miniMap.Length.
        /// </summary>
        public void Clear()
        {
            cities.Clear();
            patches = null;


            foreach (WorldRiver river in rivers)
            {
                foreach (Mesh mesh in river.meshes)
                {
                    // GameObject.Destroy is Unity's Object.Destroy, which removes the mesh asset
                    // after the current frame's update rather than immediately.
                    GameObject.Destroy(mesh);
                }
            }

            GameObject.Destroy(infoTex1);
            GameObject.Destroy(infoTex2);

            graph = null;

            graphicsInfo = null;
            generatorInfo = null;

            for (int i = 0; i < miniMap.Length; i++)
            {
                GameObject.Destroy(miniMap[i]);
            }
            miniMap = null;

            rivers.Clear();

            // Each neighbour link and the plane back-reference are nulled before the tile slot
            // itself. Tiles still held by other objects then no longer point into this grid or
            // this plane.
            for (int x = 0; x < width; ++x)
            {
                for (int y = 0; y < height; ++y)
                {
                    tiles[x, y].left = null;
                    tiles[x, y].upLeft = null;
                    tiles[x, y].up = null;
                    tiles[x, y].upRight = null;
                    tiles[x, y].right = null;
                    tiles[x, y].downRight = null;
                    tiles[x, y].down = null;
                    tiles[x, y].downLeft = null;
                    tiles[x, y].plane = null;
                    tiles[x, y] = null;
                }
            }
            tiles = null;
            // goodStartPoints is the one collection checked for null. Each race's list is emptied
            // before the dictionary is cleared and dropped.
            if (goodStartPoints != null)
            {
                foreach (var item in goodStartPoints)
                {
                    item.Value.Clear();
                }
                goodStartPoints.Clear();
                goodStartPoints = null;
            }
            
        }

        #endregion
        //Update vertices height for ground seamless
        //Vertices are in order (5x5):

        /*
         * 20 21 22 23 24 y = 1
         * 15 16 17 18 19 y = 0
         * 10 11 12 13 14 y = -1
         * 05 06 07 08 09 y = -2
         * 00 01 02 03 04 y = -3
         */
        //Numbers are in order :
        // 12 4 8 <FOW>
        // 3*10 2  9
        // 0 1 7  <FOW>

        public void SetTileGroundVerticesHeight(WorldTileData t)
        {
            // Vertex row 0 (0-4) borders down and row 4 (20-24) borders up; column 0 borders right
            // and column 4 borders left. groundHeight holds four corner heights, landing unchanged
            // on vertices 6, 8, 16 and 18: [0] lower-right, [1] lower-left, [2] upper-right, [3]
            // upper-left. Vertex 0 averages the four corners meeting at the lower-right, so 0.2,
            // 0.4, 0.6 and 0.0 give 0.3.
            t.groundTileVerticesHeight[0] = (t.right.groundHeight[1] + 
                                             t.downRight.groundHeight[3] + 
                                             t.down.groundHeight[2] + 
                                             t.groundHeight[0]) / 4;

            // Edge vertices average the two corner heights facing each other across the border.
            // Vertex 1 takes down's [2] and this tile's [0], so 0.4 and 0.2 give 0.3.
            t.groundTileVerticesHeight[1] = (t.down.groundHeight[2] +
                                             t.groundHeight[0]) / 2;

            // The middle of the bottom border averages the tile's two lower corners with down's
            // two upper corners.
            t.groundTileVerticesHeight[2] = (t.down.groundHeight[2] +
                                             t.down.groundHeight[3] +
                                             t.groundHeight[0] +
                                             t.groundHeight[1]) / 4;

            t.groundTileVerticesHeight[3] = (t.down.groundHeight[3] +
                                             t.groundHeight[1]) / 2;

            // Vertex 4 is the lower-left corner. The left neighbour's vertex 0 is built from
            // exactly these four values, so adjacent tiles agree on every shared border vertex as
            // long as their links are consistent.
            t.groundTileVerticesHeight[4] = (t.left.groundHeight[0] +
                                             t.downLeft.groundHeight[2] +
                                             t.down.groundHeight[3] +
                                             t.groundHeight[1]) / 4;

            t.groundTileVerticesHeight[5] = (t.right.groundHeight[1] +
                                             t.groundHeight[0]) / 2;

            // The tile's own corner heights are copied without blending.
            t.groundTileVerticesHeight[6] = t.groundHeight[0];

            t.groundTileVerticesHeight[7] = (t.groundHeight[0] +
                                             t.groundHeight[1]) / 2;

            t.groundTileVerticesHeight[8] = t.groundHeight[1];

            t.groundTileVerticesHeight[9] = (t.groundHeight[1] +
                                             t.left.groundHeight[0]) / 2;

            // The middle of the right border averages this tile's right-side corners [0] and [2]
            // with the right neighbour's left-side corners [1] and [3].
            t.groundTileVerticesHeight[10] = (t.groundHeight[0] +
                                              t.groundHeight[2] +
                                              t.right.groundHeight[1] + 
                                              t.right.groundHeight[3]) / 4;

            t.groundTileVerticesHeight[11] = (t.groundHeight[0] +
                                              t.groundHeight[2]) / 2;

            // The centre vertex is the plain mean of the tile's own four corners.
            t.groundTileVerticesHeight[12] = (t.groundHeight[0] +
                                              t.groundHeight[1] +
                                              t.groundHeight[2] +
                                              t.groundHeight[3]) / 4;

            t.groundTileVerticesHeight[13] = (t.groundHeight[1] +
                                              t.groundHeight[3]) / 2;

            t.groundTileVerticesHeight[14] = (t.groundHeight[1] +
                                              t.groundHeight[3] +
                                              t.left.groundHeight[0] + 
                                              t.left.groundHeight[2]) / 4;

            t.groundTileVerticesHeight[15] = (t.groundHeight[2] +
                                              t.right.groundHeight[3]) / 2;

            t.groundTileVerticesHeight[16] = t.groundHeight[2];

            t.groundTileVerticesHeight[17] = (t.groundHeight[2] +
                                              t.groundHeight[3]) / 2;

            t.groundTileVerticesHeight[18] = t.groundHeight[3];

            t.groundTileVerticesHeight[19] = (t.groundHeight[3] +
                                              t.left.groundHeight[2]) / 2;

            // Vertex 20 is the upper-right corner, where this tile, right, upRight and up meet.
            t.groundTileVerticesHeight[20] = (t.groundHeight[2] +
                                              t.right.groundHeight[3] + 
                                              t.upRight.groundHeight[1] + 
                                              t.up.groundHeight[0]) / 4;

            t.groundTileVerticesHeight[21] = (t.groundHeight[2] + 
                                              t.up.groundHeight[0])/2;

            t.groundTileVerticesHeight[22] = (t.groundHeight[2] + 
                                              t.groundHeight[3] + 
                                              t.up.groundHeight[0] + 
                                              t.up.groundHeight[1]) / 4;

            t.groundTileVerticesHeight[23] = (t.groundHeight[3] + 
                                              t.up.groundHeight[1]) / 2;

            t.groundTileVerticesHeight[24] = (t.groundHeight[3] + 
                                              t.left.groundHeight[2] + 
                                              t.upLeft.groundHeight[0] + 
                                              t.up.groundHeight[1]) / 4;

            

            //Update vertices for fow heights

            float fowYOffset = WorldTileData.fowOffset;
            // Fog vertices copy the blended ground heights raised by WorldTileData.fowOffset. This
            // happens before the coast flattening below, so the fog keeps the blended heights
            // where the ground is pulled to 0.
            for (int i = 0; i < t.groundTileVerticesHeight.Length; i++)
            {
                t.fowTileVerticesHeight[i] = t.groundTileVerticesHeight[i] + fowYOffset;
            }

            // Without vertical wrap, the bottom row's lower fog vertices and the top row's upper
            // fog vertices are set to 0. Because of the else, a plane of height 1 only gets the
            // bottom-row case.
            if(wrapMode == PlaneWrapMode.LEFT_RIGHT || wrapMode == PlaneWrapMode.NONE)
            {
                if (t.y == 0)
                {
                    t.fowTileVerticesHeight[0] = 0.0f;
                    t.fowTileVerticesHeight[1] = 0.0f;
                    t.fowTileVerticesHeight[2] = 0.0f;
                    t.fowTileVerticesHeight[3] = 0.0f;
                    t.fowTileVerticesHeight[4] = 0.0f;
                }
                else if (t.y == height-1)
                {
                    t.fowTileVerticesHeight[20] = 0.0f;
                    t.fowTileVerticesHeight[21] = 0.0f;
                    t.fowTileVerticesHeight[22] = 0.0f;
                    t.fowTileVerticesHeight[23] = 0.0f;
                    t.fowTileVerticesHeight[24] = 0.0f;
                }
            }
            



            //Update groundheight values

            if (t.IsLand)
            {
                // Only land tiles are flattened here. Each side bordering a coast tile drops its
                // five border vertices to 0, and a coast diagonal drops only the shared corner, so
                // land meets coast at height 0. A tile with coast on its left, for example, has
                // vertices 4, 9, 14, 19 and 24 set to 0.
                if (t.left.IsCoast)
                {
                    t.groundTileVerticesHeight[4] = 0.0f;
                    t.groundTileVerticesHeight[9] = 0.0f;
                    t.groundTileVerticesHeight[14] = 0.0f;
                    t.groundTileVerticesHeight[19] = 0.0f;
                    t.groundTileVerticesHeight[24] = 0.0f;
                }
                if (t.down.IsCoast)
                {
                    t.groundTileVerticesHeight[0] = 0.0f;
                    t.groundTileVerticesHeight[1] = 0.0f;
                    t.groundTileVerticesHeight[2] = 0.0f;
                    t.groundTileVerticesHeight[3] = 0.0f;
                    t.groundTileVerticesHeight[4] = 0.0f;
                }
                if (t.right.IsCoast)
                {
                    t.groundTileVerticesHeight[0] = 0.0f;
                    t.groundTileVerticesHeight[5] = 0.0f;
                    t.groundTileVerticesHeight[10] = 0.0f;
                    t.groundTileVerticesHeight[15] = 0.0f;
                    t.groundTileVerticesHeight[20] = 0.0f;
                }
                if (t.up.IsCoast)
                {
                    t.groundTileVerticesHeight[20] = 0.0f;
                    t.groundTileVerticesHeight[21] = 0.0f;
                    t.groundTileVerticesHeight[22] = 0.0f;
                    t.groundTileVerticesHeight[23] = 0.0f;
                    t.groundTileVerticesHeight[24] = 0.0f;
                }
                if (t.upLeft.IsCoast)
                {
                    t.groundTileVerticesHeight[24] = 0.0f;
                }
                if (t.upRight.IsCoast)
                {
                    t.groundTileVerticesHeight[20] = 0.0f;
                }
                if (t.downRight.IsCoast)
                {
                    t.groundTileVerticesHeight[0] = 0.0f;
                }
                if (t.downLeft.IsCoast)
                {
                    t.groundTileVerticesHeight[4] = 0.0f;
                }

                // When the plane does not wrap vertically, land on the bottom or top row is also
                // pulled to 0 along its outer edge, matching the fog border above.
                if (wrapMode == PlaneWrapMode.LEFT_RIGHT || wrapMode == PlaneWrapMode.NONE)
                {
                    if (t.y == 0)
                    {
                        t.groundTileVerticesHeight[0] = 0.0f;
                        t.groundTileVerticesHeight[1] = 0.0f;
                        t.groundTileVerticesHeight[2] = 0.0f;
                        t.groundTileVerticesHeight[3] = 0.0f;
                        t.groundTileVerticesHeight[4] = 0.0f;
                    }
                    else if (t.y == height - 1)
                    {
                        t.groundTileVerticesHeight[20] = 0.0f;
                        t.groundTileVerticesHeight[21] = 0.0f;
                        t.groundTileVerticesHeight[22] = 0.0f;
                        t.groundTileVerticesHeight[23] = 0.0f;
                        t.groundTileVerticesHeight[24] = 0.0f;
                    }
                }
            }
        }

        /// <summary>
        /// Each tile writes only its own vertex arrays and reads only its neighbours' groundHeight,
        /// IsLand and IsCoast, so the visiting order does not change the result. groundHeight must
        /// be filled on every tile, and WrapMode applied, before this runs.
        /// </summary>
        public void SetGroundVerticesHeight()
        {
            
                for (int x = 0; x < width; ++x)
                {
                    for (int y = 0; y < height; ++y)
                    {
                        SetTileGroundVerticesHeight(tiles[x, y]);
                    }
                }
            
        }
        
        /// <summary>
        /// Marks every patch invisible and deactivates the river and content parents; ambientParent
        /// stays active. patches must be non-null, so this cannot run after Clear.
        /// </summary>
        public void HidePlane()
        {
            foreach (WorldPatchData patch in this.patches)
            {
                patch.IsVisible = false;
            }
            riversParent.SetActive(false);
            contentParent.SetActive(false);
        }
        
        /// <summary>
        /// Only the two parents are reactivated; the patch IsVisible flags cleared by HidePlane are
        /// not set back here.
        /// </summary>
        public void ShowPlane()
        {
            this.riversParent.SetActive(true);
            this.contentParent.SetActive(true);
        }

        /// <summary>
        /// Passes every tile through UpdateGraphConnections without the enchanted-road discount.
        /// Every diagonal connection therefore costs 500, and every straight one costs 0.
        /// </summary>
        public void CreateGraphConnections8()
        {
            for (int x = 0; x < this.width; ++x)
            {
                for (int y = 0; y < this.height; ++y)
                {
                    WorldTileData t = this.tiles[x, y];

                    UpdateGraphConnections(t);
                }
            }
        }
        /// <summary>
        /// Adds only the four straight links, at cost 0, skipping self links. Unlike
        /// UpdateGraphConnections it does not null existing connections first, so it adds to
        /// whatever the nodes already hold.
        /// </summary>
        public void CreateGraphConnections4()
        {
            for (int x = 0; x < this.width; ++x)
            {
                for (int y = 0; y < this.height; ++y)
                {
                    WorldTileData t = this.tiles[x, y];
                    if (t.left != t)
                    {
                        t.graphNode.AddConnection(t.left.graphNode, 0);
                    }
                    if (t.up != t)
                    {
                        t.graphNode.AddConnection(t.up.graphNode, 0);
                    }
                    if (t.right != t)
                    {
                        t.graphNode.AddConnection(t.right.graphNode, 0);
                    }
                    if (t.down != t)
                    {
                        t.graphNode.AddConnection(t.down.graphNode, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Connections belong to the node they start from. After a road change, the tile's node and
        /// each of its eight neighbours' nodes are rebuilt with enchanted roads counted, so links
        /// in both directions pick up the new cost.
        /// </summary>
        public void UpdateGraphForRoad(WorldTileData tile)
        {
            UpdateGraphConnections(tile, true);
            foreach (WorldTileData t in tile.Neighbours8)
            {
                UpdateGraphConnections(t, true);
            }
        }

        /// <summary>
        /// Rebuilds one node's outgoing connections from the tile's neighbour links. Straight steps
        /// cost 0; diagonals cost roadCost unless includeEnchantedRoads is true and either end has
        /// enchantedRoad. For example, with the flag true and only upLeft enchanted, the upLeft
        /// link costs 0; with the flag false it costs 500 either way.
        /// </summary>
        public void UpdateGraphConnections(WorldTileData t, bool includeEnchantedRoads = false)
        {
            //roadcost must be korekta na wage punktu ścieżki, nie może blokować połączeń nawet najgorszych
            const int roadCost = 500;

            
            //clear existing
            t.graphNode.connections = null;

            // A neighbour equal to the tile marks an edge that does not wrap in this direction, so
            // no connection is added for it.
            if (t.left != t)
            {
                t.graphNode.AddConnection(t.left.graphNode, 0);
            }
            

            if (t.upLeft != t)
            {
                t.graphNode.AddConnection(t.upLeft.graphNode, includeEnchantedRoads && (t.enchantedRoad || t.upLeft.enchantedRoad) ? 0 : roadCost);
            }

            if (t.up != t)
            {
                t.graphNode.AddConnection(t.up.graphNode, 0);
            }
            
            if (t.upRight != t)
            {
                t.graphNode.AddConnection(t.upRight.graphNode, includeEnchantedRoads && (t.enchantedRoad || t.upRight.enchantedRoad) ? 0 : roadCost);
            }

            if (t.right != t)
            {
                t.graphNode.AddConnection(t.right.graphNode, 0);
            }
            
            if (t.downRight != t)
            {
                t.graphNode.AddConnection(t.downRight.graphNode, includeEnchantedRoads && (t.enchantedRoad || t.downRight.enchantedRoad) ? 0 : roadCost);
            }

            if (t.down != t)
            {
                t.graphNode.AddConnection(t.down.graphNode, 0);
            }

            if (t.downLeft != t)
            {
                t.graphNode.AddConnection(t.downLeft.graphNode, includeEnchantedRoads && (t.enchantedRoad || t.downLeft.enchantedRoad) ? 0 : roadCost);
            }
            

        }

        /// <summary>
        /// Nulls every node's connections and zeroes each entry of an existing connectionCosts
        /// array in place rather than dropping the array. Graph calls this before
        /// CreateGraphConnections8.
        /// </summary>
        public void RemoveGraphConnections()
        {
            for (int x = 0; x < width; ++x)
            {
                for (int y = 0; y < height; ++y)
                {
                    WorldTileData t = this.tiles[x, y];
                    
                    t.graphNode.connections = null;
                    //remove path quality data
                    if (t.graphNode.connectionCosts != null)
                    {
                        for (int cc = 0; cc < t.graphNode.connectionCosts.Length; ++cc)
                        {
                            t.graphNode.connectionCosts[cc] = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when the default road search finds a path and every tile on it has IsRoad.
        /// Tiles on different planes, or on a plane other than this one, give false. An empty path
        /// would give true, because Any is false on an empty list.
        /// </summary>
        public bool IsRoadBetweenTiles(WorldTileData A, WorldTileData B)
        {
            if (A.plane != B.plane)
            {
                return false;
            }
            List<WorldTileData> roads;
            if (GetDefaultRoad(A, B, out roads))
            {
                return !roads.Any(t => t.IsRoad == false);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the default road from A to B on this plane as a list of tiles. It returns false
        /// with a null road when the tiles are on different planes, not on this plane, or when the
        /// search fails.
        /// </summary>
        public bool GetDefaultRoad(WorldTileData A, WorldTileData B, out List<WorldTileData> road)
        {
            if (A.plane != B.plane || A.plane != this)
            {
                road = null;
                return false;
            }
            else
            {
                // The search below runs on whatever graph state this call leaves on A's plane.
                WorldArmyData.UpdateGrahpForRoadsBuild(A.plane);

                // The original A is kept so that B's substitute is chosen by distance to the
                // requested start, not to A's substitute.
                var oldA = A;

                //if path from A or B is blocked, find alternative path
                    if ((A.worldFeature != null && A.worldFeature.IsCity) || A.graphNode.walkable == false)
                    {
                        // An endpoint that is a city or is not walkable is swapped for its nearest
                        // walkable neighbour, measured by WorldTileData.Distance to the other end.
                        // If no neighbour is walkable, the endpoint stays as it is. The returned
                        // road may therefore start or end beside the requested tiles.
                        foreach (WorldTileData n in A.Neighbours8.OrderBy(nn => WorldTileData.Distance(nn, B)))
                        {
                            if (n.graphNode.walkable == true)
                            {
                                A = n;
                                break;
                            }
                        }
                    }
                    if ((B.worldFeature != null && B.worldFeature.IsCity) || B.graphNode.walkable == false)
                    {
                        foreach (WorldTileData n in B.Neighbours8.OrderBy(nn => WorldTileData.Distance(nn, oldA)))
                        {
                            if (n.graphNode.walkable == true)
                            {
                                B = n;
                                break;
                            }
                        }
                    }
                

                // StartPath queues the search and WaitForPath blocks until it finishes, so this
                // method returns a finished result in the same call.
                Pathfinding.ABPath p = new ABPath(A.Position, B.Position, null);
                AstarPath.StartPath(p);

                AstarPath.WaitForPath(p);

                if (p.error == false)
                {
                    // On success, if the selected army stands on this plane, its graph is
                    // refreshed before the tile path is extracted from the search result.
                    if (WorldGlobal.selectedArmy != null && WorldGlobal.selectedArmy.Tile.plane == A.plane)
                    {
                        //we need to update our grahp back because we modified it
                        WorldGlobal.selectedArmy.UpdateGraphForMe(false);
                    }

                    road = ABPathUtils.GetTilePath(p, this, false);

                    return true;
                }
                else
                {
                    road = null;
                    return false;
                }
            }
        }

        /// <summary>
        /// Measures the straight-line distance between tile positions, taking the shortest way
        /// across the edges that this plane's WrapMode wraps. Tiles on different planes give
        /// infinity unless forceUseSamePlanes is set, in which case B is swapped for the tile at
        /// the same x, y on A's plane.
        /// </summary>
        public float Distance(WorldTileData A, WorldTileData B, bool forceUseSamePlanes = false)
        {
            if (A.plane != B.plane)
            {
                if (forceUseSamePlanes)
                {
                    B = A.plane.tiles[B.x, B.y];
                }
                else
                {
                    return Mathf.Infinity;
                }
            }
            switch (this.WrapMode)
            {
                case PlaneWrapMode.NONE:
                    return Vector3.Distance(A.Position, B.Position);
                case PlaneWrapMode.LEFT_RIGHT:

                    // The wrap is taken when the x gap exceeds half the width in integer division
                    // (width 25 gives 12), and the point with the larger x is shifted left by
                    // width. With width 20, A.x 1 and B.x 18, the gap of 17 is over 10, so B moves
                    // to -2 and the x difference becomes 3.
                    if (Mathf.Abs(B.Position.x - A.Position.x) > this.width / 2)
                    {
                        if (A.Position.x < B.Position.x)
                        {
                            Vector3 d = B.Position;
                            d.x -= this.width;
                            return Vector3.Distance(d, A.Position);
                        }
                        else
                        {
                            Vector3 d = A.Position;
                            d.x -= this.width;
                            return Vector3.Distance(d, B.Position);
                        }
                    }
                    else
                    {
                        return Vector3.Distance(A.Position, B.Position);
                    }
                case PlaneWrapMode.TOP_BOTTOM:
                    // Applies the same rule on z, using height.
                    if (Mathf.Abs(B.Position.z - A.Position.z) > this.height / 2)
                    {
                        if (A.Position.z < B.Position.z)
                        {
                            Vector3 d = B.Position;
                            d.z -= this.height;
                            return Vector3.Distance(d, A.Position);
                        }
                        else
                        {
                            Vector3 d = A.Position;
                            d.z -= this.height;
                            return Vector3.Distance(d, B.Position);
                        }
                    }
                    else
                    {
                        return Vector3.Distance(A.Position, B.Position);
                    }
                case PlaneWrapMode.BOTH:
                    // BOTH has three cases: only x wraps, only z wraps, or both do. The first two
                    // match the single-axis modes; the third follows them.
                    if (Mathf.Abs(B.Position.x - A.Position.x) > this.width / 2)
                    {

                        if (Mathf.Abs(B.Position.z - A.Position.z) <= this.height / 2)
                        {

                            if (A.Position.x < B.Position.x)
                            {
                                Vector3 d = B.Position;
                                d.x -= this.width;
                                return Vector3.Distance(d, A.Position);
                            }
                            else
                            {
                                Vector3 d = A.Position;
                                d.x -= this.width;
                                return Vector3.Distance(d, B.Position);
                            }


                        }
                    }
                    if (Mathf.Abs(B.Position.z - A.Position.z) > this.height / 2)
                    {
                        if (Mathf.Abs(B.Position.x - A.Position.x) <= this.width / 2)
                        {

                            if (A.Position.z < B.Position.z)
                            {
                                Vector3 d = B.Position;
                                d.z -= this.height;
                                return Vector3.Distance(d, A.Position);
                            }
                            else
                            {
                                Vector3 d = A.Position;
                                d.z -= this.height;
                                return Vector3.Distance(d, B.Position);
                            }


                        }
                    }
                    // Both gaps are over half size, so the point with the smaller x gains width
                    // and the point with the smaller z gains height. With width 20 and height 10,
                    // A at (19, 9) and B at (0, 0) with equal y, B becomes (20, 10), about 1.41
                    // from A.
                    if (Mathf.Abs(B.Position.z - A.Position.z) > this.height / 2)
                    {
                        if (Mathf.Abs(B.Position.x - A.Position.x) > this.width / 2)
                        {

                            Vector3 posA = A.Position;
                            Vector3 posB = B.Position;
                            if (A.Position.x > B.Position.x)
                            {
                                //A then B ?
                                posB.x += this.width;
                                if (A.Position.z > B.Position.z)
                                {
                                    //A then B ?
                                    posB.z += this.height;
                                }
                                else
                                {
                                    posA.z += this.height;
                                }
                                return Vector3.Distance(posA, posB);
                            }
                            else
                            {
                                //B then A ?
                                posA.x += this.width;
                                if (A.Position.z > B.Position.z)
                                {
                                    //A then B ?
                                    posB.z += this.height;
                                }
                                else
                                {
                                    posA.z += this.height;
                                }
                                return Vector3.Distance(posA, posB);
                            }

                        }
                    }
                    // Neither gap passed its threshold, so the unwrapped distance is used.
                    return Vector3.Distance(A.Position, B.Position);

                default:
                    return Vector3.Distance(A.Position, B.Position);
            }
        }
        
        /// <summary>
        /// Rounds x and z to the nearest integer, ignores y, and passes each through Utils.Mod with
        /// width or height before indexing. Mathf.RoundToInt rounds halves to even, so 2.5 gives
        /// column 2 and 3.5 gives column 4.
        /// </summary>
        public WorldTileData GetTileAtPosition(Vector3 position)
        {
            return this.tiles[Utils.Mod(Mathf.RoundToInt(position.x), this.width), Utils.Mod(Mathf.RoundToInt(position.z), this.height)];
        }
        /// <summary>
        /// Int3 coordinates are integers scaled by 1000. Dividing int by int truncates toward zero
        /// before the float conversion, so 4600 becomes 4, not 4.6, and -1500 becomes -1, before
        /// the Vector3 overload rounds.
        /// </summary>
        public WorldTileData GetTileAtPosition(Pathfinding.Int3 position)
        {
            Vector3 temp = new Vector3
            {
                x = position.x / 1000,
                y = position.y / 1000,
                z = position.z / 1000
            };
            return this.GetTileAtPosition(temp);
        }

        

        /// <summary>
        /// Returns early while riversParent is null. Otherwise the whole river hierarchy is placed
        /// at PathOffset, so rivers follow the current patch.
        /// </summary>
        public void UpdateRiversPositions()
        {
            if (riversParent == null)
            {
                return;
            }
            riversParent.transform.position = PathOffset;
        }

        /// <summary>
        /// Returns early while ambientParent is null. Otherwise the ambient hierarchy is placed at
        /// the same PathOffset as the rivers.
        /// </summary>
        public void UpdateAmbientsPositions()
        {
            if (ambientParent == null)
            {
                return;
            }
            ambientParent.transform.position = PathOffset;
        }
    }
