/*
 * Builds, files and lays out per-faction info message icons for the world map UI. Each builder
 * goes through CreateMessage, which instantiates messageTemplate, files the InfoMessage under its
 * faction in currentMessages and parents it through AddToGrid to either the visible grid or the
 * holding waitGrid. The builder then sets sprites, frames, target data and messageType. OnTurnEnd
 * and OnTurnStart bracket each faction's turn: ending a turn sets waitMode and clears the visible
 * list, and starting one moves that faction's waiting messages onto the grid and runs the ones
 * flagged executeOnAdd, one after another. Update re-lays out the current faction's icons through
 * ForcedUpdate whenever their count changes.
 */
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InfoMessagesManager : MonoBehaviour
{
    /// <summary>
    /// Messages per receiving faction; a faction's list holds both shown and still-waiting
    /// messages, and RemoveMessage looks the list up by the message's messageReceiver.
    /// </summary>
    public Dictionary<WorldFaction, List<InfoMessage>> currentMessages = new Dictionary<WorldFaction, List<InfoMessage>>();
    public UIGrid grid;
    /// <summary>
    /// Holds messages that are not yet shown: those for other factions, and those created for the
    /// current faction while waitMode is set.
    /// </summary>
    public UIGrid waitGrid;
    public GameObject messageTemplate;
    /// <summary>
    /// Vertical spacing between stacked icons; ForcedUpdate places message i at y = cellHeight * i.
    /// </summary>
    public int cellHeight;
    /// <summary>
    /// Message count of the current faction at the last layout; Update compares against it to
    /// decide when to call ForcedUpdate.
    /// </summary>
    public int lastCount;
    public BoxCollider sliderCollider;
    public UIAtlas eventsAtlas;
    public UIAtlas lordsAtlas;
    /// <summary>
    /// Source of the GameObject names given to new messages; OnTurnEnd resets it to 10.
    /// </summary>
    public int messageCounter = 10;
    /// <summary>
    /// Not serialized, so each session starts from the initializer; while true, even
    /// current-faction messages go to waitGrid.
    /// </summary>
    [NonSerialized]
    public bool waitMode = true;

    private void Start()
    {
        // Runs the turn-start pass once on load, which clears waitMode and shows any messages
        // already filed for the current faction.
        StartCoroutine(OnTurnStart());
    }

    /// <summary>
    /// Generic builder that only sets target and type and leaves every sprite and frame as the
    /// template has them.
    /// </summary>
    public void CreateNewMessage(InfoMessageEnum msgType, WorldTileData targetObject = null, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction);
        msg.target = targetObject;
        msg.messageType = msgType;
        // Runs the message at once only when it wants that and is addressed to the faction whose
        // turn it is; otherwise OnTurnStart runs it when that faction's turn begins.
        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    public void CreateNewMessage_CityBuilding(WFCity city, WFCityBuilding building, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction);
        msg.target = city.tile;
        msg.targetCity = city;
        msg.targetBuilding = building;
        msg.defaultSprite.spriteName = "city";
        msg.secondaryFrame.enabled = true;
        msg.messageType = global::InfoMessageEnum.CITY_BUILDING;
        msg.defaultSprite.enabled = true;
        msg.defaultFrame.enabled = true;
        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    public void CreateNewMessage_CityWorker(WFCity city, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction);
        msg.target = city.tile;
        msg.targetCity = city;
        msg.defaultSprite.spriteName = "info";

        msg.secondaryFrame.enabled = false;
        msg.secondarySprite.enabled = false;

        msg.messageType = global::InfoMessageEnum.CITY_WORKER;
        msg.defaultSprite.enabled = true;
        msg.defaultFrame.enabled = true;
        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    /// <summary>
    /// The level is stored in the generic data field for the message to read.
    /// </summary>
    public void CreateNewMessage_Spellcraft(int level, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction);
        msg.defaultSprite.spriteName = "researched";

        msg.secondaryFrame.enabled = false;
        msg.secondarySprite.enabled = false;

        msg.messageType = global::InfoMessageEnum.SPELLCRAFT;
        msg.defaultSprite.enabled = true;
        msg.defaultFrame.enabled = true;
        msg.data = level;
        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    /// <summary>
    /// Shows the recruited unit's icon in the unit slot instead of the default sprite.
    /// </summary>
    public void CreateNewMessage_CityUnit(WFCity city, WorldUnitData unit, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction);
        msg.target = city.tile;
        msg.targetCity = city;
        msg.targetUnit = unit;

        msg.messageType = global::InfoMessageEnum.CITY_RECRUITMENT;
        msg.unitSprite.enabled = true;
        msg.unitFrame.enabled = true;
        IconsManager.SetIcon(unit, msg.unitSprite);

        msg.secondaryFrame.enabled = true;

        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }

    }

    /// <summary>
    /// The spell icon goes in the spell slot, and the caller-supplied sprite name picks the small
    /// secondary badge.
    /// </summary>
    public void CreateNewMessage_Spell(GeneralSpell spell, InfoMessageEnum info, string sprName, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction);
        msg.targetSpell = spell;
        msg.messageType = info;
        IconsManager.SetIcon(spell, msg.spellSprite);
        msg.spellSprite.enabled = true;
        msg.secondaryFrame.enabled = true;
        msg.secondarySprite.spriteName = sprName;
        msg.spellFrame.enabled = true;
        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    public void CreateNewMessage_Item(Item item, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction);
        msg.targetItem = item;
        msg.messageType = InfoMessageEnum.CRAFTING;
        msg.defaultFrame.enabled = true;
        msg.defaultSprite.enabled = true;
        msg.defaultSprite.spriteName = "built";

        msg.secondaryFrame.enabled = false;
        msg.secondarySprite.enabled = false;

        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    /// <summary>
    /// Switches both default sprite and frame to the events atlas and resizes them to 48 and 52
    /// units; the sprite name is set twice and the later value is the one shown.
    /// </summary>
    public void CreateNewMessage_EventEnd(BaseRandomEvent ev, WorldFaction faction = null) 
    {
        InfoMessage msg = CreateMessage(faction);

        msg.messageType = InfoMessageEnum.EVENT_END;
        msg.defaultSprite.atlas = eventsAtlas;
        msg.defaultSprite.spriteName = ev.icon;
        msg.defaultSprite.transform.localScale = new Vector3(48, 48, 1);
        msg.defaultSprite.transform.localPosition = new Vector3(0, 1, 0);
        msg.defaultFrame.atlas = eventsAtlas;
        msg.defaultFrame.transform.localScale = new Vector3(52, 52, 1);
        msg.targetEvent = ev;
        msg.defaultFrame.enabled = true;
        msg.defaultSprite.enabled = true;
        msg.defaultSprite.spriteName = "info";

        msg.secondarySprite.enabled = false;
        msg.secondaryFrame.enabled = false;


        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }

    }

    /// <summary>
    /// Same layout as the siphon-converted message; only messageType differs.
    /// </summary>
    public void CreateNewMessage_SiphonBuilt(WorldTileData targetTile, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction);
        msg.messageType = InfoMessageEnum.SIPHON_BUILT;
        msg.defaultSprite.spriteName = "BuildSiphon";
        msg.defaultSprite.enabled = true;
        msg.target = targetTile;
        msg.defaultFrame.enabled = true;
        msg.secondaryFrame.enabled = true;
        msg.secondarySprite.enabled = true;
        msg.secondarySprite.spriteName = "built";

        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    public void CreateNewMessage_SiphonConverted(WorldTileData targetTile, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction);
        msg.messageType = InfoMessageEnum.SIPHON_CONVERTED;
        msg.defaultSprite.spriteName = "BuildSiphon";
        msg.defaultSprite.enabled = true;
        msg.target = targetTile;
        msg.defaultFrame.enabled = true;
        msg.secondaryFrame.enabled = true;
        msg.secondarySprite.enabled = true;
        msg.secondarySprite.spriteName = "built";

        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    /// <summary>
    /// The three ruin and feature builders differ only in messageType; the feature itself is kept
    /// for the message to use.
    /// </summary>
    public void CreateNewMessage_FeatureLost(WorldFeature feature, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction);
        msg.messageType = InfoMessageEnum.FEATURE_LOST;
        msg.defaultSprite.spriteName = "info";
        msg.targetFeature = feature;
        msg.defaultFrame.enabled = true;
        msg.secondaryFrame.enabled = true;

        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    public void CreateNewMessage_RuinRestored(WorldFeature feature, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction);
        msg.messageType = InfoMessageEnum.RUIN_RESTORED;
        msg.defaultSprite.spriteName = "info";
        msg.targetFeature = feature;
        msg.defaultFrame.enabled = true;
        msg.secondaryFrame.enabled = true;

        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    public void CreateNewMessage_RuinRestorationFailed(WorldFeature feature, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction);
        msg.messageType = InfoMessageEnum.RUIN_RESTORATION_FAILED;
        msg.defaultSprite.spriteName = "info";
        msg.targetFeature = feature;
        msg.defaultFrame.enabled = true;
        msg.secondaryFrame.enabled = true;

        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    public void CreateNewMessage_BuildingAbandoned(WFCity city, WFCityBuilding building, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction);
        msg.target = city.tile;
        msg.targetCity = city;
        msg.targetBuilding = building;
        msg.defaultSprite.spriteName = "city";
        msg.secondaryFrame.enabled = true;
        msg.messageType = global::InfoMessageEnum.CITY_BUILDING_ABANDONED;
        msg.defaultSprite.enabled = true;
        msg.defaultFrame.enabled = true;
        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    public void CreateNewMessage_BuildingDestroyed(WFCity city, WFCityBuilding building, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction);
        msg.target = city.tile;
        msg.targetCity = city;
        msg.targetBuilding = building;
        msg.defaultSprite.spriteName = "city";
        msg.secondaryFrame.enabled = true;
        msg.messageType = global::InfoMessageEnum.CITY_BUILDING_ABANDONED;
        msg.defaultSprite.enabled = true;
        msg.defaultFrame.enabled = true;
        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    /// <summary>
    /// The unit's name is kept in container, and the unit icon is shown in the unit slot.
    /// </summary>
    public void CreateNewMessage_UnitDeserted(WorldUnitData unit, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction);
        msg.messageType = global::InfoMessageEnum.DESERTION;
        IconsManager.SetIcon(unit, msg.unitSprite);
        msg.unitSprite.enabled = true;
        msg.container = unit.stats.name;
        msg.unitFrame.enabled = true;
        msg.secondarySprite.spriteName = "dead_sm";

        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    /// <summary>
    /// Created with executeOnAdd set, so the request opens on its own once its faction's turn is
    /// active.
    /// </summary>
    public void CreateNewMessage_DiplomacyRequest(AIDiplomacyRequest request, WorldFaction faction = null)
    {
        InfoMessage msg = CreateMessage(faction, true);
        msg.messageType = InfoMessageEnum.DIPLOMACY_REQUEST;
        msg.defaultSprite.enabled = true;
        msg.defaultSprite.atlas = lordsAtlas;
        // Lord portraits are looked up in lordsAtlas by the sender template's iconId as text.
        msg.defaultSprite.spriteName = request.sender.template.iconId.ToString();
        msg.defaultSprite.transform.localScale = new Vector3(110, 110, 1);

        msg.defaultFrame.enabled = true;
        msg.defaultFrame.atlas = lordsAtlas;
        msg.defaultFrame.spriteName = "frame_white";
        msg.defaultFrame.color = request.sender.factionColor;
        msg.defaultFrame.transform.localScale = new Vector3(110, 110, 1);


        msg.secondaryFrame.enabled = true;
        msg.secondarySprite.enabled = true;
        msg.secondarySprite.spriteName = "diplomacy";

        // For a request that can't be answered, the message keeps a copy whose side-to-subject
        // sets are new HashSets, so later edits to the original request's body don't show up in
        // the message.
        if (!request.Answerable)
        {
            AIDiplomacyRequest fakeRequest = new AIDiplomacyRequest();
            fakeRequest.sender = request.sender;
            fakeRequest.recipient = request.recipient;
            fakeRequest.mainKey = request.mainKey;
            fakeRequest.state = request.state;
            fakeRequest.requestBody = new Dictionary<AIDiplomacySide, HashSet<AIDiplomacySubject>>();
            foreach (var side in request.requestBody)
            {
                fakeRequest.requestBody.Add(side.Key, new HashSet<AIDiplomacySubject>(side.Value));
            }

            msg.request = fakeRequest;
        }
        else
        {
            msg.request = request;
        }


        // Unlike the other builders, a null faction is also treated as the current faction here;
        // CreateMessage resolves null the same way.
        if (msg.executeOnAdd && (faction == null || faction == WorldTurnManager.currentFaction))
        {
            StartCoroutine(msg.Execute());
        }
    }

    /// <summary>
    /// Returns without creating anything for spells aimed at a summoning circle or an army, and for
    /// spells with no remaining effect.
    /// </summary>
    public void CreateNewMessage_SpellDispelled(StrategicSpell spell, WorldFaction faction = null)
    {
        if (spell.target == worldTargetEnum.SummoningCircle || spell.target == worldTargetEnum.Army)
        {
            return;
        }
        // For example duration 0 with infinite false returns here, while duration 0 with infinite
        // true still produces a message.
        if (spell.duration <= 0 && !spell.infinite)
        {
            return;
        }
        InfoMessage msg = CreateMessage(faction);
        msg.defaultSprite.spriteName = "largePower";

        msg.secondaryFrame.enabled = false;
        msg.secondarySprite.enabled = false;

        msg.messageType = InfoMessageEnum.DISPELLED;
        msg.defaultSprite.enabled = true;
        msg.defaultFrame.enabled = true;
        msg.targetSpell = spell;

        msg.defaultSprite.transform.localPosition = new Vector3(0, 5, 0);

        if (msg.executeOnAdd && faction == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    /// <summary>
    /// The receiver is both the list key and messageReceiver; lordToShow decides the portrait and
    /// frame colour.
    /// </summary>
    public void CreateNewMessage_DiplomacyMeeting(WorldSorcererLord receiver, WorldSorcererLord lordToShow)
    {
        InfoMessage msg = CreateMessage(receiver);
        msg.messageType = InfoMessageEnum.DIPLOMACY_MEETING;

        msg.defaultSprite.atlas = lordsAtlas;
        msg.defaultSprite.spriteName = lordToShow.template.iconId.ToString();
        msg.defaultSprite.enabled = true;
        msg.messageReceiver = receiver;
        msg.messageSubject = lordToShow;
        msg.defaultSprite.transform.localPosition = new Vector3(0, 1, 0);

        msg.defaultFrame.enabled = true;
        msg.defaultFrame.atlas = lordsAtlas;
        msg.defaultFrame.spriteName = "frame_white";
        msg.defaultFrame.color = lordToShow.factionColor;

        msg.secondaryFrame.enabled = true;
        msg.secondarySprite.enabled = true;
        msg.secondarySprite.spriteName = "diplomacy";

        msg.defaultFrame.transform.localScale = new Vector3(110, 110, 1);
        msg.defaultSprite.transform.localScale = new Vector3(110, 110, 1);

        if (msg.executeOnAdd && receiver == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    public void CreateNewMessage_DiplomacyTBREnd(WorldSorcererLord receiver, WorldSorcererLord lordToShow, bool justEnd)
    {
        InfoMessage msg = CreateMessage(receiver);

        // justEnd picks DIPLOMACY_ENDED, otherwise DIPLOMACY_ANSWER; the layout is the same for
        // both.
        msg.messageType = (justEnd ? InfoMessageEnum.DIPLOMACY_ENDED : InfoMessageEnum.DIPLOMACY_ANSWER);
        msg.messageReceiver = receiver;
        msg.messageSubject = lordToShow;

        msg.defaultSprite.enabled = true;
        msg.defaultSprite.atlas = lordsAtlas;
        msg.defaultSprite.spriteName = lordToShow.template.iconId.ToString();
        msg.defaultSprite.transform.localPosition = new Vector3(0, 1, 0);

        msg.defaultFrame.enabled = true;
        msg.defaultFrame.atlas = lordsAtlas;
        msg.defaultFrame.spriteName = "frame_white";
        msg.defaultFrame.color = lordToShow.factionColor;

        msg.secondarySprite.enabled = true;
        msg.secondarySprite.spriteName = "diplomacy";
        msg.secondaryFrame.enabled = true;


        msg.defaultFrame.transform.localScale = new Vector3(110, 110, 1);
        msg.defaultSprite.transform.localScale = new Vector3(110, 110, 1);

        if (msg.executeOnAdd && receiver == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    /// <summary>
    /// Created with executeOnAdd set, so the notice runs when the receiver's turn is active.
    /// </summary>
    public void CreateNewMessage_LordBanished(WorldSorcererLord messageReceiver, WorldSorcererLord messageSubject)
    {
        InfoMessage msg = CreateMessage(messageReceiver, true);
        msg.messageType = InfoMessageEnum.LORD_BANISHED;
        msg.defaultSprite.atlas = lordsAtlas;
        // A lord always sees their own portrait; for another lord the portrait is shown only if
        // the receiver has met them, otherwise the unknownLord sprite hides who it is. The
        // receiver's diplomacyStats must have an entry for the subject.
        if (messageReceiver != messageSubject)
        {
            if (messageReceiver.AIStats.diplomacyStats[messageSubject].everMet)
            {
                msg.defaultSprite.spriteName = messageSubject.template.iconId.ToString();
            }
            else
            {
                msg.defaultSprite.spriteName = "unknownLord";
            }
        }
        else
        {
            msg.defaultSprite.spriteName = messageSubject.template.iconId.ToString();
        }
        msg.defaultSprite.enabled = true;
        msg.messageReceiver = messageReceiver;
        msg.messageSubject = messageSubject;
        msg.defaultSprite.transform.localPosition = new Vector3(0, 1, 0);
        msg.defaultFrame.enabled = true;
        msg.defaultFrame.atlas = lordsAtlas;
        msg.defaultFrame.spriteName = "frame";
        msg.defaultFrame.transform.localScale = new Vector3(110, 110, 1);
        msg.defaultSprite.transform.localScale = new Vector3(110, 110, 1);

        if (msg.executeOnAdd && messageReceiver == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    /// <summary>
    /// Uses the same met-or-unknown portrait rule as LordBanished, plus an optional second faction.
    /// </summary>
    public void CreateNewMessage_LordDefeated(WorldSorcererLord messageReceiver, WorldSorcererLord messageSubject, WorldFaction messageSubjectAdditional = null)
    {
        InfoMessage msg = CreateMessage(messageReceiver, true);
        msg.messageType = InfoMessageEnum.LORD_DEFEATED;
        msg.defaultSprite.atlas = lordsAtlas;
        if (messageReceiver != messageSubject)
        {
            if (messageReceiver.AIStats.diplomacyStats[messageSubject].everMet)
            {
                msg.defaultSprite.spriteName = messageSubject.template.iconId.ToString();
            }
            else
            {
                msg.defaultSprite.spriteName = "unknownLord";
            }
        }
        else
        {
            msg.defaultSprite.spriteName = messageSubject.template.iconId.ToString();
        }
        // An additional sorcerer other than the receiver is kept only if the receiver has met it;
        // any other value, including null or a non-sorcerer faction, is passed through unchanged.
        if (messageSubjectAdditional != null && messageSubjectAdditional.IsSorcerer && messageSubjectAdditional != messageReceiver)
        {
            if (messageReceiver.AIStats.diplomacyStats[messageSubjectAdditional].everMet)
            {
                msg.messageSubjectAdditional = messageSubjectAdditional;
            }
            else
            {
                msg.messageSubjectAdditional = null;
            }
        }
        else
        {
            msg.messageSubjectAdditional = messageSubjectAdditional;
        }
        msg.messageReceiver = messageReceiver;
        msg.messageSubject = messageSubject;
        msg.defaultSprite.enabled = true;
        msg.defaultSprite.transform.localPosition = new Vector3(0, 1, 0);
        msg.defaultSprite.transform.localScale = new Vector3(110, 110, 1);
        msg.defaultFrame.enabled = true;
        msg.defaultFrame.atlas = lordsAtlas;
        msg.defaultFrame.spriteName = "frame";
        msg.defaultFrame.transform.localScale = new Vector3(110, 110, 1);

        if (msg.executeOnAdd && messageReceiver == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }

    /// <summary>
    /// Same portrait rule and executeOnAdd behaviour as LordBanished, with its own messageType.
    /// </summary>
    public void CreateNewMessage_LordReturned(WorldSorcererLord messageReceiver, WorldSorcererLord messageSubject)
    {
        InfoMessage msg = CreateMessage(messageReceiver, true);
        msg.messageType = InfoMessageEnum.LORD_RETURNED;
        msg.defaultSprite.atlas = lordsAtlas;
        if (messageReceiver != messageSubject)
        {
            if (messageReceiver.AIStats.diplomacyStats[messageSubject].everMet)
            {
                msg.defaultSprite.spriteName = messageSubject.template.iconId.ToString();
            }
            else
            {
                msg.defaultSprite.spriteName = "unknownLord";
            }
        }
        else
        {
            msg.defaultSprite.spriteName = messageSubject.template.iconId.ToString();
        }
        msg.defaultSprite.enabled = true;
        msg.messageReceiver = messageReceiver;
        msg.messageSubject = messageSubject;
        msg.defaultSprite.transform.localPosition = new Vector3(0, 1, 0);
        msg.defaultFrame.enabled = true;
        msg.defaultFrame.atlas = lordsAtlas;
        msg.defaultFrame.spriteName = "frame";
        msg.defaultFrame.transform.localScale = new Vector3(110, 110, 1);
        msg.defaultSprite.transform.localScale = new Vector3(110, 110, 1);

        if (msg.executeOnAdd && messageReceiver == WorldTurnManager.currentFaction)
        {
            StartCoroutine(msg.Execute());
        }
    }
    
    /// <summary>
    /// Shared first step of every builder: instantiates the template, files the message and places
    /// it. executeOnAdd defaults to false; only the diplomacy request and the three lord builders
    /// pass true.
    /// </summary>
    private InfoMessage CreateMessage(WorldFaction faction, bool executeOnAdd = false)
    {
        InfoMessage msgController = (Instantiate(messageTemplate) as GameObject).GetComponent<InfoMessage>();

        msgController.executeOnAdd = executeOnAdd;

        // A null faction means the faction whose turn it is, so messages with no explicit receiver
        // land in the active list.
        if (faction == null)
        {
            faction = WorldTurnManager.currentFaction;
        }

        // The list for a faction is created on its first message; after that, messages are
        // appended in creation order, which sets their order on screen.
        if (!currentMessages.ContainsKey(faction))
        {
            currentMessages.Add(faction, new List<InfoMessage>());
        }
        currentMessages[faction].Add(msgController);
        // Names are sequential per turn, for example 10, 11 and 12 for the first three messages
        // after OnTurnEnd.
        msgController.gameObject.name = (messageCounter++).ToString();
        AddToGrid(msgController, faction);
        return msgController;
    }

    /// <summary>
    /// Parents the message to the visible or waiting grid and records its receiver; only messages
    /// placed on the visible grid are marked added.
    /// </summary>
    private void AddToGrid(InfoMessage m, WorldFaction faction)
    {
        UIGrid targetGrid = null;
        // Goes to waitGrid when the faction isn't the active one, or when it is active but
        // waitMode is set; only an active faction outside waitMode gets the visible grid.
        if ((faction == WorldTurnManager.currentFaction && waitMode) || faction != WorldTurnManager.currentFaction)
        {
            targetGrid = waitGrid;
        }
        else
        {
            targetGrid = grid;
        }
        m.transform.parent = targetGrid.transform;
        m.transform.localScale = Vector3.one;
        // Starts far above the list; ForcedUpdate later tweens it down to its slot.
        m.transform.localPosition = new Vector3(0, 3000);
        // Stores the resolved faction, which RemoveMessage later uses as the dictionary key.
        m.messageReceiver = faction;

        if (targetGrid == grid)
        {
            m.added = true;
        }
    }

    /// <summary>
    /// The message's receiver must already be a key in currentMessages, which CreateMessage
    /// guarantees for messages it made.
    /// </summary>
    public void RemoveMessage(InfoMessage m)
    {
        currentMessages[m.messageReceiver].Remove(m);
        Destroy(m.gameObject);
    }

    /// <summary>
    /// Turn-start pass for the active faction: shows every waiting message and runs the
    /// executeOnAdd ones one at a time.
    /// </summary>
    public IEnumerator OnTurnStart()
    {
        // Cleared first so AddToGrid now picks the visible grid for the active faction.
        waitMode = false;
        if (currentMessages.ContainsKey(WorldTurnManager.currentFaction))
        {
            // Loops over a copy so that changes to the faction's list while the yielded Execute
            // coroutines run, such as RemoveMessage, don't break the loop.
            List<InfoMessage> copy = new List<InfoMessage>(currentMessages[WorldTurnManager.currentFaction]);

            foreach (InfoMessage i in copy)
            {
                if (!i.added)
                {
                    AddToGrid(i, WorldTurnManager.currentFaction);
                    if (i.executeOnAdd)
                    {
                        Debug.Log(WorldTurnManager.currentFaction);
                        // Waits for each message to finish before moving on, so auto-running
                        // messages appear in creation order.
                        yield return StartCoroutine(i.Execute());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Call at the end of the active faction's turn, before the next faction becomes current.
    /// </summary>
    public void OnTurnEnd()
    {
        waitMode = true;
        if (currentMessages.ContainsKey(WorldTurnManager.currentFaction))
        {
            // Only the active faction's list is emptied; messages waiting for other factions are
            // kept.
            currentMessages[WorldTurnManager.currentFaction].Clear();
        }
        // Removes the shown icons right away so the grid can be repositioned in the same frame.
        Utils.DestroyChildrenImmidiate(grid.transform);
        grid.Reposition();
        messageCounter = 10;
    }

    /// <summary>
    /// Lays out the icons only while the world is initialized and a player controls the active
    /// faction.
    /// </summary>
    void Update()
    {
        if (!WorldGlobal.isInitialized)
            return;
        if (!WorldTurnManager.currentFaction.isControledByPlayer)
            return;
        if (currentMessages.ContainsKey(WorldTurnManager.currentFaction))
        {
            if (currentMessages[WorldTurnManager.currentFaction].Count == 0)
            {
                sliderCollider.size = Vector3.zero;
            }
            // Re-lays out only when the count changes, so a steady list isn't re-tweened every
            // frame.
            if (lastCount != currentMessages[WorldTurnManager.currentFaction].Count)
            {
                ForcedUpdate();
                lastCount = currentMessages[WorldTurnManager.currentFaction].Count;
            }
        }
        else
        {
            sliderCollider.size = Vector3.zero;
        }
    }

    /// <summary>
    /// Requires an entry for the current faction in currentMessages; Update calls it only after
    /// checking that.
    /// </summary>
    [ExecuteInEditMode]
    public void ForcedUpdate()
    {
        // Scrolling is turned off while the stack fits in 500 units; for example, with cellHeight
        // 60, eight messages take 480 and get no slider area, while nine take 540 and do.
        if (currentMessages[WorldTurnManager.currentFaction].Count * cellHeight < 500)
        {
            sliderCollider.size = Vector3.zero;
        }
        else
        {
            sliderCollider.size = new Vector3(-300, 500, 0);
        }
        for (int i = 0; i < currentMessages[WorldTurnManager.currentFaction].Count; i++)
        {
            // Each message tweens over half a second to its slot at cellHeight * i, keeping its
            // current x.
            TweenPosition.Begin(currentMessages[WorldTurnManager.currentFaction][i].gameObject, 0.5f, new Vector3(currentMessages[WorldTurnManager.currentFaction][i].transform.localPosition.x, cellHeight * i));
        }
        // Moves the slider to its end value after each layout.
        sliderCollider.gameObject.GetComponent<UISlider>().sliderValue = 1;
    }
}
