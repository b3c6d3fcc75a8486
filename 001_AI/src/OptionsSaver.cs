/*
 * Writes the player options as ordered Key=value lines and reads them back, applying each value
 * directly to the audio, screen, quality, settings and key-binding statics. SaveOptions appends to
 * a list the caller supplies. LoadOptions walks the lines through the inherited GetLine/NextLine
 * cursor and currentSplitLine. Loading is mostly positional: lines are consumed in the exact order
 * SaveOptions writes them, and the key names are not checked, so the two methods must change
 * together. Three trailing brace-delimited blocks hold key bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OptionsSaver : SaverLoaderTemplate {

    private SaveLoadManager slMgr;

    public OptionsSaver(SaveLoadManager mgr) {
        slMgr = mgr;
    }

    /// <summary>
    /// Appends one line per option in a fixed order that LoadOptions depends on, followed by three
    /// binding blocks. Lines are only added to contents, never cleared, so the caller controls what
    /// the list already holds.
    /// </summary>
    public void SaveOptions(List<string> contents) {
        contents.Add("Version=" + SaveLoadManager.Version);
        contents.Add("MasterVolume=" + MasterAudio.MasterVolumeLevel);
        contents.Add("UISoundsVolume=" + MasterAudio.GrabBusByName("UI Sounds").volume);
        contents.Add("ChSoundsVolume=" + MasterAudio.GrabBusByName("Ch Sounds").volume);
        contents.Add("MusicVolume=" + MasterAudio.PlaylistMasterVolume);
        contents.Add("Language=" + Localization.instance.currentLanguage);
        contents.Add("ResolutionWidth=" + UnityEngine.Screen.width);
        contents.Add("ResolutionHeight=" + UnityEngine.Screen.height);
        contents.Add("Fullscreen=" + UnityEngine.Screen.fullScreen);
        contents.Add("ShowTutorial=" + TutorialManager._tutorialEnabled);
        contents.Add("ShowAutoBattle=" + Settings.showAutoBattleQuestion);
        contents.Add("AutoBattleAlways=" + Settings.autoBattleAlways);
        contents.Add("SingleFigure=" + Settings.singleFigure);
        contents.Add("AutosaveInterval=" + Singleton<SaveLoadManager>.Me.autoInterval);
        contents.Add("ShowTooltips=" + Settings.showTooltips);
        contents.Add("TooltipsDelay=" + Settings.tooltipsDelay);
        contents.Add("AnimsSpeed=" + Settings.animsSpeed);
        contents.Add("EOTArmies=" + Settings.eotArmiesEnabled);
        contents.Add("EOTCities=" + Settings.eotCitiesEnabled);
        contents.Add("EOTResearch=" + Settings.eotResearchEnabled);
        contents.Add("Glow=" + Settings.glowEnabled);
        contents.Add("Bloom=" + Settings.bloomEnabled);
        contents.Add("SSAObs=" + Settings.sSAObsEnabled);
        contents.Add("SSAOcc=" + Settings.sSAOccEnabled);
        // The quality level is stored by its name rather than its index, and LoadOptions looks the
        // name up again when reading it back.
        contents.Add("Quality=" + UnityEngine.QualitySettings.names[UnityEngine.QualitySettings.GetQualityLevel()]);
        contents.Add("VSync=" + QualitySettings.vSyncCount);
        contents.Add("AA=" + QualitySettings.antiAliasing);
        contents.Add("InputMouse=" + WorldMouseInput.controlType);
        contents.Add("Autodeploy=" + Settings.autoDeploy);
        contents.Add("ResourceTooltips=" + Settings.showResourceTooltips);
        contents.Add("WorldInput={");
        // Enum.GetValues yields every member of the enum, so each binding is written under its
        // enum name. Each member's int value is used as the index into the keys array.
        foreach (var val in Enum.GetValues(typeof(WorldKeyboardInputType)).Cast<WorldKeyboardInputType>()) {
            // Casting to object makes the concatenation use the KeyCode's ToString. That writes
            // the key's name, which LoadOptions turns back into a KeyCode with Enum.Parse.
            contents.Add(Tabs(1) + val + Tabs(1) + (System.Object)WorldKeyboardInput.keys[(int)val]);
        }
        contents.Add("}");
        contents.Add("CombatInput={");
        foreach (var val in Enum.GetValues(typeof(CombatKeyboardInputType)).Cast<CombatKeyboardInputType>()) {
            contents.Add(Tabs(1) + val + Tabs(1) + (System.Object)BattleKeyboardInput.keys[(int)val]);
        }
        contents.Add("}");
        contents.Add("GlobalInput={");
        foreach (var val in Enum.GetValues(typeof(GlobalKeyboardKeyType)).Cast<GlobalKeyboardKeyType>()) {
            contents.Add(Tabs(1) + val + Tabs(1) + (System.Object)Screenshot.keys[(int)val]);
        }
        contents.Add("}");
    }

    /// <summary>
    /// Returns true only if every line parses. Any exception stops loading partway through, and
    /// values already applied before the failure stay applied.
    /// </summary>
    public bool LoadOptions() {
        try {
            // GetLine comes before the first NextLine. The Version line that SaveOptions writes
            // first is not read into any setting here.
            GetLine();
            // Each option line is advanced with NextLine and then read from the last element of
            // currentSplitLine. The key to the left of that value is ignored.
            NextLine(); MasterAudio.MasterVolumeLevel = Convert.ToSingle(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); MasterAudio.SetBusVolumeByName("UI Sounds", Convert.ToSingle(currentSplitLine[currentSplitLine.Length - 1]));
            NextLine(); MasterAudio.SetBusVolumeByName("Ch Sounds", Convert.ToSingle(currentSplitLine[currentSplitLine.Length - 1]));
            NextLine(); MasterAudio.PlaylistMasterVolume = Convert.ToSingle(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); Localization.instance.currentLanguage = currentSplitLine[currentSplitLine.Length - 1];
            NextLine(); int width = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); int height = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); bool fullscreen = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            // Width, height and fullscreen are read first and applied together in one
            // SetResolution call, so these three lines must stay adjacent and in this order.
            UnityEngine.Screen.SetResolution(width, height, fullscreen);
            NextLine(); TutorialManager._tutorialEnabled = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); Settings.showAutoBattleQuestion = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); Settings.autoBattleAlways = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); Settings.singleFigure = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            // Enum.Parse throws if the name is unknown, which sends the whole load to the catch
            // block.
            NextLine(); Singleton<SaveLoadManager>.Me.autoInterval = (AutosaveIntervalType)Enum.Parse(typeof(AutosaveIntervalType), currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); Settings.showTooltips = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); Settings.tooltipsDelay = Convert.ToSingle(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); Settings.animsSpeed = Convert.ToSingle(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); Settings.eotArmiesEnabled = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); Settings.eotCitiesEnabled = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); Settings.eotResearchEnabled = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); Settings.glowEnabled = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); Settings.bloomEnabled = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); Settings.sSAObsEnabled = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); Settings.sSAOccEnabled = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            // Looks up the saved name in the current quality names. For example, with names Low,
            // Medium and High, a saved value of High gives index 2. A name that is not in the list
            // gives -1, and the quality level is then left unchanged.
            NextLine(); int quality = (UnityEngine.QualitySettings.names as System.Collections.IEnumerable).Cast<string>().ToList().IndexOf(currentSplitLine[currentSplitLine.Length - 1]);
            if (quality != -1) {
                UnityEngine.QualitySettings.SetQualityLevel(quality);
            }
            NextLine(); QualitySettings.vSyncCount = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); QualitySettings.antiAliasing = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); WorldMouseInput.controlType = (MouseInputType)Enum.Parse(typeof(MouseInputType), currentSplitLine[currentSplitLine.Length - 1]);
            NextLine(); Settings.autoDeploy = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            // From here on, lines are matched by their key in element 0 instead of by position.
            // This lets an optional line or block be absent.
            NextLine();
            // ResourceTooltips is optional. When it is present, its value is read from element 1,
            // not the last element, and the cursor moves past it.
            if (currentSplitLine[0] == "ResourceTooltips") {
                Settings.showResourceTooltips = Convert.ToBoolean(currentSplitLine[1]);
                NextLine();
            }
            if (currentSplitLine[0] == "WorldInput") {
                NextLine();
                // Each entry maps a binding enum name in element 0 to a KeyCode name in element 1.
                // The loop runs until a line whose first element is the closing brace, then one
                // more NextLine moves past that brace.
                while (currentSplitLine[0] != "}") {
                    WorldKeyboardInput.keys[(int)Enum.Parse(typeof(WorldKeyboardInputType), currentSplitLine[0])] = (UnityEngine.KeyCode)Enum.Parse(typeof(UnityEngine.KeyCode), currentSplitLine[1]);
                    NextLine();
                }
                NextLine();
            } else {
                // When the WorldInput header is missing, the world bindings are reset to defaults.
                // The next header check then runs against this same line.
                Settings.LoadDefaultWorldInput();
            }
            if (currentSplitLine[0] == "CombatInput") {
                NextLine();
                while (currentSplitLine[0] != "}") {
                    BattleKeyboardInput.keys[(int)Enum.Parse(typeof(CombatKeyboardInputType), currentSplitLine[0])] = (UnityEngine.KeyCode)Enum.Parse(typeof(UnityEngine.KeyCode), currentSplitLine[1]);
                    NextLine();
                }
                NextLine();
            } else {
                Settings.LoadDefaultCombatInput();
            }
            // A missing GlobalInput block has no else branch, so the global bindings keep their
            // current values.
            if (currentSplitLine[0] == "GlobalInput") {
                NextLine();
                while (currentSplitLine[0] != "}") {
                    Screenshot.keys[(int)Enum.Parse(typeof(GlobalKeyboardKeyType), currentSplitLine[0])] = (UnityEngine.KeyCode)Enum.Parse(typeof(UnityEngine.KeyCode), currentSplitLine[1]);
                    NextLine();
                }
                NextLine();
            }
        } catch (Exception) {
            // After a failure, only the world and combat bindings are reset to defaults. The
            // global bindings and any options already applied are left as they are.
            UnityEngine.Debug.Log("Load options failed.");
            Settings.LoadDefaultWorldInput();
            Settings.LoadDefaultCombatInput();
            return false;
        }
        return true;
    }

}
