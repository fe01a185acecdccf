/*
 * Destroys its game object one frame after Awake when destroyWhenFalse is set and the named game
 * variable reads false. If the variable reads true, or destroyWhenFalse is off, the object stays.
 */
using System.Collections;
using UnityEngine;

public class DestroyBasedOnGameVariable : MonoBehaviour 
{
    [SerializeField]
    private string gameVariableName;
    [SerializeField]
    private bool destroyWhenFalse = true;
    
    
    
    
    
    private void Awake()
    {
        // Need to wait one frame due to GameInstance not initialized in Awake.
        StartCoroutine(CheckDestroy());
    }
    
    
    private IEnumerator CheckDestroy()
    {
        yield return null;
        
        bool variableValue = GameVariablesComponent.GetInstance().GetAsBool(gameVariableName);
        // With destroyWhenFalse off, this condition can never hold.
        if (destroyWhenFalse && !variableValue)
        {
            Destroy(gameObject);
        }
    }
}
