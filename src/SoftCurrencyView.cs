/*
 * Keeps a label showing the soft currency count, filling it by query one frame after Awake and
 * whenever the shop opens, and from the notification's own value when the currency changes.
 */
using UnityEngine;
using System.Collections;
using Common.Notification;
using Common.Query;

public class SoftCurrencyView : MonoBehaviour, NotificationHandler
{
    [SerializeField]
    private tk2dTextMesh label;
    
    private void Awake()
    {
        Assertion.AssertNotNull(this.label);
        
        NotificationSystem.GetInstance().AddHandler(this);
        
        this.StartCoroutine(this.Prepare());
    }
    
    private IEnumerator Prepare()
    {
        // Defers the first query by one frame instead of running it inside Awake.
        yield return null;
        
        this.UpdateView();
    }
    
    private void OnDestroy()
    {
        NotificationSystem.GetInstance().RemoveHandler(this);
    }
    
    #region NotificationHandler implementation
    
    public string GetNotificationHandlerId()
    {
        return "SoftCurrencyView";
    }
    
    public void HandleNotification(Notification notification)
    {
        switch(notification.GetId())
        {
        case "RequestOpenShop":
            this.UpdateView();
            break;
        // Uses the ResourceValue carried by the notification instead of querying the count again.
        case "SoftCurrencyChanged":
            this.UpdateView(notification);
            break;
        }
    }
    
    #endregion
    
    private void UpdateView()
    {
        int value = QuerySystem.Query<int>("GetSoftCurrencyCount");
        this.UpdateView(value);
    }
    
    private void UpdateView(Notification notification)
    {
        int value = notification.GetParameter<int>("ResourceValue");
        this.UpdateView(value);
    }
    
    /// <summary>
    /// All three overloads end here, writing the number and committing the text mesh.
    /// </summary>
    private void UpdateView(int newValue)
    {
        this.label.text = newValue.ToString();
        this.label.Commit();
    }
}
