/*
 * Forwards pointer clicks on this UI object to a serialized UnityEvent, passing the GameObject to
 * every listener added in the Inspector or through AddClickHandler.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ClickHandler : MonoBehaviour, IPointerClickHandler
{
    [Serializable]
    public class ClickEvent : UnityEvent<GameObject> { }
    [SerializeField] private ClickEvent clickHandler;

    public void OnPointerClick(PointerEventData eventData)
    {
        clickHandler.Invoke(gameObject);
    }

    public void AddClickHandler(UnityAction<GameObject> handler)
    {
        clickHandler.AddListener(handler);
    }
}
