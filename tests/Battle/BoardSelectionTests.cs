using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    [Collection("Game")]
    public class BoardSelectionTests
    {
        /// <summary>
        /// A list button of the board chooser as a scene holds it: in the panel's grid, its UIButton
        /// tinting a background widget, with its Label and frame.
        /// </summary>
        static BoardSelectionButton ListButton(GameObject grid, string board, bool selected)
        {
            GameObject go = new GameObject("Board" + board);
            go.transform.parent = grid.transform;
            GameObject background = new GameObject("Background");
            background.transform.parent = go.transform;
            background.AddComponent<UISprite>();
            go.AddComponent<UIButton>().tweenTarget = background;
            go.AddComponent<UIButtonScale>();
            GameObject label = new GameObject("Label");
            label.transform.parent = go.transform;
            label.AddComponent<UILabel>();
            BoardSelectionButton button = go.AddComponent<BoardSelectionButton>();
            button.listButton = true;
            button.boardSceneName = board;
            button.selected = selected;
            GameObject frame = new GameObject("frame");
            frame.transform.parent = go.transform;
            button.frame = frame.AddComponent<UITexture>();
            return button;
        }

        [Fact]
        public void ListButtonsPresetOrClickedChooseTheirBoard()
        {
            GameObject panel = new GameObject("boardSelectionPanel");
            BoardSelectionPanel boards = panel.AddComponent<BoardSelectionPanel>();
            GameObject grid = new GameObject("boards");
            grid.transform.parent = panel.transform;
            BoardSelectionButton first = ListButton(grid, "Plains", true);
            BoardSelectionButton second = ListButton(grid, "Hills", false);
            boards.lastButton = first;
            EngineLoop.RunFrame();

            // The preset one shows its board's name, is the battle's map and is lit.
            Assert.Equal("Plains", first.transform.FindChild("Label").GetComponent<UILabel>().text);
            Assert.Equal("Plains", WorldCombatManager.battleMapName);
            Assert.Equal(Color.white, first.transform.FindChild("Background").GetComponent<UISprite>().color);

            // A click on the other takes the map and the light from it.
            second.SendMessage("OnClick");
            Assert.Equal("Hills", WorldCombatManager.battleMapName);
            Assert.Equal(Color.white, second.transform.FindChild("Background").GetComponent<UISprite>().color);
            Assert.Equal(Color.gray, first.transform.FindChild("Background").GetComponent<UISprite>().color);
            Assert.True(second.frame.enabled);
            Assert.False(first.frame.enabled);
        }
    }
}
