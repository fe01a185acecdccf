/*
 * Shows "Build" followed by the BuildNumber game variable in a tk2d label, sized to fit exactly
 * that text.
 */
using UnityEngine;

public class BuildNumberView : MonoBehaviour
{
    private const string BUILD_NUMBER_KEY = "BuildNumber";
    
    [SerializeField]
    private tk2dTextMesh label;
    
    private void Awake()
    {
        Assertion.AssertNotNull(label);
        label.text = "Build" + GameVariablesComponent.GetInstance().GetAsString(BUILD_NUMBER_KEY);
        // The label's character capacity is set to the text's own length so that the whole string
        // is rendered; Commit then rebuilds the mesh.
        label.maxChars = label.text.Length;
        label.Commit();
    }
}
