/*
 * Reads semicolon-separated text files into grids and dictionaries of game data. It also defines a
 * small holder of cached meshes with refresh flags. Every parser splits the text on '\n', drops
 * the last element of that split, and splits each line on ';' through SplitCsvLine. The
 * header-based forms take the first line as column names. Header names and value cells pass
 * through RemoveSpecialCharacters, while key cells are parsed as they are.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Object = UnityEngine.Object;

#pragma warning disable CS0219 // Variable is assigned but its value is never used
#pragma warning disable CS0168 // Variable is declared but never used

/// <summary>
/// Holds cached ground, coast and foam meshes, each with its own refresh flag.
/// </summary>
public class CachedMeshHolder
{
    public Mesh cachedGroundMesh;
    public Mesh cachedCoastMesh;
    public Mesh cachedFoamMesh;
    public bool refreshRequiredGround;
    public bool refreshRequiredCoast;
    public bool refreshRequiredFoam;

	/// <summary>
	/// Flags that all cached meshes should be refreshed.
	/// </summary>
	public bool Refresh
	{
		// Write-only: assigning any value, even false, sets all three flags to true.
		set { refreshRequiredCoast = refreshRequiredFoam = refreshRequiredGround = true; }
	}
}

        /// <summary>
        /// Static parsing helpers placed on a MonoBehaviour. None of the static parsers use
        /// instance state.
        /// </summary>
        public class CSVParser : MonoBehaviour
        {
            // Use this for initialization
            void Awake()
            {
            }

            /// <summary>
            /// Splits a CSV file into a 2D string array
            /// </summary>
            /// <param name="csvText"></param>
            /// <returns></returns>
            public static string[,] SplitCsvGridText(string csvText)
            {

                // Splits the file into individual lines
                string[] lines = csvText.Split(("\n")[0]);
                // A file that ends in a newline splits into a trailing empty string, which this
                // removes. Without that final newline, the last real line is removed instead.
                // Empty text leaves no lines at all.
                List<string> l = lines.ToList();
                l.RemoveAt(l.Count - 1);
                lines = l.ToArray();

                // Finds the max width of all the lines
                int width = 0;
                for (int Index = 0; Index < lines.Length; Index = Index + 1)
                {
                    var row = SplitCsvLine(lines[Index]);
                    width = Mathf.Max(width, row.Length);
                }

                // Creates a new 2D string grid to output to
                string[,] outputGrid = new string[width, lines.Length];
                // The grid is indexed [column, row] and sized to the widest line, so shorter rows
                // leave nulls: lines "a;b;c" and "d" give a 3×2 grid with [1,1] and [2,1] null.
                // Cells are not cleaned, so a '\r' from CRLF line endings stays on each row's last
                // cell.
                for (int Index_1 = 0; Index_1 < lines.Length; Index_1 = Index_1 + 1)
                {
                    string[] row_1 = SplitCsvLine(lines[Index_1]);
                    for (int Index_2 = 0; Index_2 < row_1.Length; Index_2 = Index_2 + 1)
                    {
                        outputGrid[Index_2, Index_1] = row_1[Index_2];
                    }
                }

                return outputGrid;
            }

            
            /// <summary>
            /// Loads the contents of the unittypes csv into a dictionary
            /// </summary>
            /// <param name="csvText"></param>
            /// <returns></returns>
            public static Dictionary<UnitMovementType, Dictionary<string, string>> LoadUnitTypes(string csvText)
            {
                // Splits the file into individual lines
                string[] lines = csvText.Split(("\n")[0]);
                List<string> l = lines.ToList();
                l.RemoveAt(l.Count - 1);
                lines = l.ToArray();

                // Finds the max width of all the lines
                int width = 0;
                for (int Index = 0; Index < lines.Length; Index = Index + 1)
                {
                    string[] row = SplitCsvLine(lines[Index]);
                    width = Mathf.Max(width, row.Length);
                }

                string[] headers = SplitCsvLine(lines[0]);
                for (int Index = 0; Index < headers.Length; Index++)
                {
                    // Header names lose spaces and any other dropped characters, so "move cost"
                    // becomes the key "movecost".
                    headers[Index] = RemoveSpecialCharacters(headers[Index]);
                }

                // Creates a new dictionary to output to
                var outputDictionary = new Dictionary<UnitMovementType, Dictionary<string, string>>();
                // Column 0 names the movement type through Enum.Parse, which throws on an unknown
                // name. A second row with the same type adds the same headers again, and
                // Dictionary.Add throws on the duplicate.
                for (int Index_1 = 1; Index_1 < lines.Length; Index_1 = Index_1 + 1)
                {
                    string[] row_1 = SplitCsvLine(lines[Index_1]);
                    if (!outputDictionary.ContainsKey((UnitMovementType)Enum.Parse(typeof(UnitMovementType), (row_1[0]))))
                    {
                        outputDictionary.Add((UnitMovementType)Enum.Parse(typeof(UnitMovementType), (row_1[0])),new Dictionary<string, string>());
                    }
                    // A row longer than the header line runs past the end of headers. A shorter
                    // row just yields fewer entries.
                    for (int Index_2 = 1; Index_2 < row_1.Length; Index_2 = Index_2 + 1)
                    {
                        row_1[Index_2] = RemoveSpecialCharacters(row_1[Index_2]);
                        outputDictionary[(UnitMovementType)Enum.Parse(typeof(UnitMovementType), (row_1[0]))].Add(headers[Index_2], row_1[Index_2]);
                    }
                }
                return outputDictionary;
            }

            // Divide a csv string into an array of lines
            //   - Divide the lines into an array of cells
            //   - Trim out any line feed characters
            /// <summary>
            /// Loads a csv file into a buildings dictionary
            /// </summary>
            /// <param name="csvText"></param>
            /// <returns></returns>
            public static Dictionary<FactionRace, Dictionary<WFCityBuildingType, Dictionary<string, string>>> ParseCsvBuildings(string csvText)
            {
                // Splits the file into individual lines
                string[] lines = csvText.Split(("\n")[0]);
                List<string> l = lines.ToList();
                l.RemoveAt(l.Count - 1);
                lines = l.ToArray();

                // Finds the max width of all the lines
                int width = 0;
                for (int Index = 0; Index < lines.Length; Index = Index + 1)
                {
                    var row = SplitCsvLine(lines[Index]);
                    width = Mathf.Max(width, row.Length);
                }

                string[] headers = SplitCsvLine(lines[0]);
                for (int Index = 0; Index < headers.Length; Index++)
                {
                    headers[Index] = RemoveSpecialCharacters(headers[Index]);
                }

                // Creates a new 2D string grid to output to
                Dictionary<FactionRace, Dictionary<WFCityBuildingType, Dictionary<string, string>>> outputDictionary = new Dictionary<FactionRace, Dictionary<WFCityBuildingType, Dictionary<string, string>>>();
                for (int Index_1 = 1; Index_1 < lines.Length; Index_1 = Index_1 + 1)
                {
                    string[] row_1 = SplitCsvLine(lines[Index_1]);

                    // Columns 0 and 1 give the race and the building type, so each pair maps to
                    // one inner dictionary built from the remaining columns.
                    if (!outputDictionary.ContainsKey((FactionRace)Enum.Parse(typeof(FactionRace),row_1[0])))
                    {
                        outputDictionary.Add((FactionRace)Enum.Parse(typeof(FactionRace), row_1[0]), new Dictionary<WFCityBuildingType, Dictionary<string, string>>());
                    }
                    if (!outputDictionary[(FactionRace)Enum.Parse(typeof(FactionRace), row_1[0])].ContainsKey((WFCityBuildingType)Enum.Parse(typeof(WFCityBuildingType), row_1[1])))
                    {
                        outputDictionary[(FactionRace)Enum.Parse(typeof(FactionRace), row_1[0])].Add((WFCityBuildingType)Enum.Parse(typeof(WFCityBuildingType), row_1[1]), new Dictionary<string, string>());
                    }
                    // Index_2 runs from 1 to Length-2 and reads Index_2+1, covering column 2
                    // onward: headers "r;b;x;y" and row "R;B;5;7" give x→5 and y→7 under [R][B].
                    // Repeating a race and building pair throws on the first repeated header.
                    for (int Index_2 = 1; Index_2 < row_1.Length - 1; Index_2 = Index_2 + 1)
                    {
                        // The cleaned value is written back into row_1 before it is stored under
                        // the header that was cleaned in the same way.
                        row_1[Index_2 + 1] = RemoveSpecialCharacters(row_1[Index_2 + 1]);
                        outputDictionary[(FactionRace)Enum.Parse(typeof(FactionRace), row_1[0])][(WFCityBuildingType)Enum.Parse(typeof(WFCityBuildingType), row_1[1])].Add(headers[Index_2 + 1], row_1[Index_2 + 1]);

                    }
                }
                return outputDictionary;
            }

            /// <summary>
            /// Splits a csv string into a grid Dictionary with column headers
            /// </summary>
            /// <param name="csvText"></param>
            /// <returns></returns>
            public static Dictionary<int, Dictionary<string, string>> SplitCsvGrid(string csvText)
            {
                // Splits the file into individual lines
                string[] lines = csvText.Split(("\n")[0]);
                List<string> l = lines.ToList();
                l.RemoveAt(l.Count - 1);
                lines = l.ToArray();

                // Finds the max width of all the lines
                int width = 0;
                for (int Index = 0; Index < lines.Length; Index = Index + 1)
                {
                    var row = SplitCsvLine(lines[Index]);
                    width = Mathf.Max(width, row.Length);
                }

                string[] headers = SplitCsvLine(lines[0]);
                for (int Index = 0; Index < headers.Length; Index++)
                {
                    headers[Index] = RemoveSpecialCharacters(headers[Index]);
                }
                
                var outputDictionary = new Dictionary<int, Dictionary<string, string>>();
                for (int Index_1 = 1; Index_1 < lines.Length; Index_1 = Index_1 + 1)
                {
                    string[] row_1 = SplitCsvLine(lines[Index_1]);
                    // Column 0 must be an integer id, and Convert.ToInt32 throws if it is not. A
                    // repeated id makes Add throw.
                    outputDictionary.Add(Convert.ToInt32(row_1[0]), new Dictionary<string, string>());
                    // The loop starts at 0 but reads Index_2+1, so the id column is left out:
                    // headers "id;name;hp" and row "3;Orc;10" give [3] = {name: Orc, hp: 10}.
                    for (int Index_2 = 0; Index_2 < row_1.Length - 1; Index_2 = Index_2 + 1)
                    {
                        row_1[Index_2 + 1] = RemoveSpecialCharacters(row_1[Index_2 + 1]);
                        outputDictionary[Convert.ToInt32(row_1[0])].Add(headers[Index_2 + 1], row_1[Index_2 + 1]);
                    }
                }
                return outputDictionary;
            }

            /// <summary>
            /// Splits a line into an array of strings
            /// </summary>
            /// <param name="line"></param>
            /// <returns></returns>
            public static string[] SplitCsvLine(string line)
            {
                // Only ';' separates cells. There is no quoting, so a ';' inside a quoted value
                // still splits it.
                return line.Split((";")[0]);
            }
           
            /// <summary>
            /// Gets costs from csv
            /// </summary>
            /// <returns></returns>
            public static Dictionary<DisciplineEnum, int> GetCsvDisciplinesCosts()
            {
                string data;
                

                // Reads disciplines.csv from the StreamingAssets folder under
                // Application.dataPath.
                StreamReader dataRead = new StreamReader(Application.dataPath + "/StreamingAssets/disciplines.csv");
                data = dataRead.ReadToEnd();

                dataRead.Close();

                Dictionary<DisciplineEnum, int> outputDictionary = new Dictionary<DisciplineEnum, int>();

                // Splits the file into individual lines
                string[] lines = data.Split(("\n")[0]);
                List<string> l = lines.ToList();
                l.RemoveAt(l.Count - 1);
                lines = l.ToArray();

                // There is no header row here: every line is a discipline name and an integer
                // cost, and a repeated name makes Add throw.
                for (int Index = 0; Index < lines.Length; Index = Index + 1)
                {
                    var row = SplitCsvLine(lines[Index]);
                    outputDictionary.Add((DisciplineEnum)Enum.Parse(typeof(DisciplineEnum), row[0]), Convert.ToInt32(row[1]));
                }

                return outputDictionary;
            }

            public static Dictionary<DisciplineEnum, int> GetDisciplines()
            {
                Dictionary<DisciplineEnum, int> output = new Dictionary<DisciplineEnum, int>();
                return output;
            }

            /// <summary>
            /// Removes unwanted characters
            /// </summary>
            /// <returns></returns>
            private static string RemoveSpecialCharacters(string str)
            {
                StringBuilder sb = new StringBuilder();
                foreach (char c in str)
                {
                    // Keeps only ASCII digits and letters plus '.', '_', '"' and ','. Everything
                    // else is dropped, including spaces, '\r' and '-', so "-5 " becomes "5".
                    if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_' || c == '\"' || c == ',')
                    {
                        sb.Append(c);
                    }
                }
                return sb.ToString();
            }

            public static int[,] LoadAISpellModifiers()
            {
                var content = String.Empty;

                string inputFile = Path.Combine(Application.streamingAssetsPath, "aiSpellModifiers.txt");
                // When the file is absent, content stays empty and SplitCsvGridText returns a 0×0
                // grid.
                if (File.Exists(inputFile))
                {
                    StreamReader dataRead = new StreamReader(inputFile);
                    content = dataRead.ReadToEnd();
                    dataRead.Close();
                }

                var data = SplitCsvGridText(content);

                int[,] test = new int[System.Enum.GetValues(typeof(AI.ConditionType)).Length,SpellManager.strategicSpellDictionary.Keys.Count];

                return test;
            }

            public IEnumerator WaitForWWW()
            {
                yield return new WaitForSeconds(0.2f);
            }

        }
