/*
 * Runs a genetic search for enemy wave sets from an immediate-mode Unity GUI. Awake loads the unit
 * pool from XML and builds two toggle lists over the enemy unit types. Pressing Start parses the
 * text fields, builds a ChromosomeGenerator and ChromosomeDecoder from them, and creates an
 * Evolution. Update then advances one generation per frame until Evolution reports HasFittest or
 * Stop is pressed. The stopped flag and the evolution field are shared between the button handler,
 * Update and Stop.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using Game.Unit;
using Game.Editor;

public class WaveSetGenerator : MonoBehaviour
{
    /// <summary>
    /// Its text is parsed into unitDataPool in Awake, so it must be assigned in the inspector.
    /// </summary>
    [SerializeField] private TextAsset unitsXml;

    private UnitDataPool unitDataPool;

    /// <summary>
    /// These hold one entry per enemy unit type, in the same order. They are separate objects, so
    /// ticking a unit in one list leaves the other list unchanged.
    /// </summary>
    private UnitSelectData[] exceptionSetSelection;
    private UnitSelectData[] requiredSetSelection;

    /// <summary>
    /// This is reset to 0 on Start and incremented before each generation is built, so the first
    /// report reads "Generation 1".
    /// </summary>
    private int generation;
    /// <summary>
    /// Null means no search is running; Stop clears it and Start replaces it.
    /// </summary>
    private Evolution evolution;

    private string report = string.Empty;

    /// <summary>
    /// Starts true so Update does nothing until Start is pressed.
    /// </summary>
    private bool stopped = true;

    private Vector2 mainScrollPos = new Vector2();
    /// <summary>
    /// The raw text is kept between frames and parsed only when Start is pressed.
    /// </summary>
    private string spawnDataCountRaw = string.Empty;
    private string targetUniqueCountRaw = string.Empty;
    private string startUnitCountRaw = string.Empty;
    private string endUnitCountRaw = string.Empty;
    private string startTotalValueRaw = string.Empty;
    private string endTotalValueRaw = string.Empty;

    private void Awake()
    {
        Assertion.AssertNotNull(unitsXml);
        unitDataPool = new UnitDataPool(unitsXml.text);

        exceptionSetSelection = new UnitSelectData[EditorConstants.ENEMY_UNIT_TYPES.Length];
        for (int i = 0; i < EditorConstants.ENEMY_UNIT_TYPES.Length; ++i)
        {
            exceptionSetSelection[i] = new UnitSelectData(EditorConstants.ENEMY_UNIT_TYPES[i]);
        }

        requiredSetSelection = new UnitSelectData[EditorConstants.ENEMY_UNIT_TYPES.Length];
        for (int i = 0; i < EditorConstants.ENEMY_UNIT_TYPES.Length; ++i)
        {
            requiredSetSelection[i] = new UnitSelectData(EditorConstants.ENEMY_UNIT_TYPES[i]);
        }
    }

    private void Update()
    {
        if (stopped)
        {
            return;
        }

        // Guards against stopped being false while no Evolution exists.
        if (evolution == null)
        {
            return;
        }

        ++generation;

        evolution.GenerateNextGeneration();

        report =
            "Generation " + generation + "\n\n" +
            evolution.GetFittestAsString();

        // The last report text stays on screen after Stop, because Stop clears only the run state.
        if (evolution.HasFittest)
        {
            report += "\nFound fittest!!!";
            Stop();
        }
    }

    private void Stop()
    {
        evolution = null;
        stopped = true;
    }

    private void OnGUI()
    {
        mainScrollPos = GUILayout.BeginScrollView(mainScrollPos, GUILayout.MaxHeight(800f));

        GUILayout.BeginVertical();

        GUILayout.Label("Wave Set Generator");

        GUILayout.Space(10f);

        RenderControls();

        GUILayout.Space(10f);

        RenderReport();

        GUILayout.EndVertical();

        GUILayout.EndScrollView();
    }

    private void RenderControls()
    {
        GUILayout.BeginHorizontal(GUILayout.Width(1f));
            GUILayout.Label("Spawn Data Count: ", GUILayout.Width(150f));
            spawnDataCountRaw = GUILayout.TextField(spawnDataCountRaw, GUILayout.Width(50f));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal(GUILayout.Width(1f));
            GUILayout.Label("Target Unique Count: ", GUILayout.Width(150f));
            targetUniqueCountRaw = GUILayout.TextField(targetUniqueCountRaw, GUILayout.Width(50f));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal(GUILayout.Width(1f));
            GUILayout.Label("Target Total Value: ", GUILayout.Width(150f));
            startTotalValueRaw = GUILayout.TextField(startTotalValueRaw, GUILayout.Width(50f));
            GUILayout.Label(" - ");
            endTotalValueRaw = GUILayout.TextField(endTotalValueRaw, GUILayout.Width(50f));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal(GUILayout.Width(1f));
            GUILayout.Label("Target Unit Count: ", GUILayout.Width(150f));
            startUnitCountRaw = GUILayout.TextField(startUnitCountRaw, GUILayout.Width(50f));
            GUILayout.Label(" - ");
            endUnitCountRaw = GUILayout.TextField(endUnitCountRaw, GUILayout.Width(50f));
        GUILayout.EndHorizontal();

        GUILayout.Space(10f);

        GUILayout.BeginHorizontal();
            RenderExceptionSet();
            RenderRequiredSet();
        GUILayout.EndHorizontal();

        RenderButtons();
    }

    private void RenderExceptionSet()
    {
        GUILayout.BeginVertical();

        GUILayout.Label("Exception Set");

        foreach (UnitSelectData selectData in exceptionSetSelection)
        {
            GUILayout.BeginHorizontal(GUILayout.Width(1f), GUILayout.Height(10f));
                // GUILayout.Toggle returns the new state each frame. Writing it back is what keeps
                // the box ticked.
                selectData.Selected = GUILayout.Toggle(selectData.Selected, selectData.UnitName);
            GUILayout.EndHorizontal();
        }

        GUILayout.EndVertical();
    }

    private void RenderRequiredSet()
    {
        GUILayout.BeginVertical();

        GUILayout.Label("Required Set");

        foreach (UnitSelectData selectData in requiredSetSelection)
        {
            GUILayout.BeginHorizontal(GUILayout.Width(1f), GUILayout.Height(10f));
                selectData.Selected = GUILayout.Toggle(selectData.Selected, selectData.UnitName);
            GUILayout.EndHorizontal();
        }

        GUILayout.EndVertical();
    }

    private void RenderButtons()
    {
        GUILayout.BeginHorizontal(GUILayout.Width(1f));
            if (GUILayout.Button("Start", GUILayout.Width(100f)))
            {
                // int.Parse throws on empty or non-numeric input. Because the throw comes before
                // any field is assigned, an earlier run keeps going.
                int spawnDataCount = int.Parse(spawnDataCountRaw);
                ChromosomeGenerator generator = new ChromosomeGenerator(spawnDataCount);

                int targetUniqueCount = int.Parse(targetUniqueCountRaw);
                // For example, 5 spawn entries with 3 unique passes, but 3 with 5 fails, since
                // there cannot be more unique units than entries.
                Assertion.Assert(spawnDataCount >= targetUniqueCount, "spawnDataCount >= targetUniqueCount");

                int startUnitCount = int.Parse(startUnitCountRaw);
                int endUnitCount = int.Parse(endUnitCountRaw);
                // The start and end values are passed as typed, with no check on their order here.
                IntRange unitCountRange = new IntRange(startUnitCount, endUnitCount);

                int startTotalValue = int.Parse(startTotalValueRaw);
                int endTotalValue = int.Parse(endTotalValueRaw);
                IntRange totalValueRange = new IntRange(startTotalValue, endTotalValue);

                List<string> exceptionList = ComposeSelectedList(exceptionSetSelection);
                List<string> requiredList = ComposeSelectedList(requiredSetSelection);
                // Checked before the decoder is built, so an overlapping selection never reaches
                // the search.
                ValidateLists(exceptionList, requiredList);

                ChromosomeDecoder decoder = new ChromosomeDecoder(
                    unitDataPool,
                    totalValueRange, unitCountRange,
                    targetUniqueCount,
                    exceptionList,
                    requiredList);

                // The counter is reset before the new Evolution is assigned, so the next report
                // starts again from 1.
                generation = 0;

                evolution = new Evolution(generator, decoder, 1000);

                // This is set last, so Update only sees a fully built run, starting on the next
                // frame.
                stopped = false;
            }
            if (GUILayout.Button("Stop", GUILayout.Width(100f)))
            {
                Stop();
            }
        GUILayout.EndHorizontal();
    }

    private void ValidateLists(List<string> exceptionList, List<string> requiredList)
    {
        // Names are compared exactly as they appear in ENEMY_UNIT_TYPES, because both lists come
        // from that same source.
        foreach (string requiredName in requiredList)
        {
            Assertion.Assert(
                !exceptionList.Contains(requiredName),
                "A required unit should not be in the exception list: " + requiredName);
        }
    }

    private List<string> ComposeSelectedList(UnitSelectData[] selectionArray)
    {
        // The result follows the order of the selection array. It is empty when nothing is ticked,
        // which still passes ValidateLists.
        List<string> selectedList = new List<string>();

        foreach (UnitSelectData selectData in selectionArray)
        {
            if(selectData.Selected)
            {
                selectedList.Add(selectData.UnitName);
            }
        }

        return selectedList;
    }

    private void RenderReport()
    {
        // The value returned by TextArea is discarded, so any typing in the box is replaced by
        // report on the next frame.
        GUILayout.TextArea(
            report,
            GUILayout.MaxWidth(400f), GUILayout.Height(300f));
    }
}
