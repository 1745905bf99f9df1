// Stand-in host (not Unity API), input part: plays the user's finger on the Input and UI stand-ins.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandIn
{
    public static partial class Host
    {
        // A touch at the screen centre, seen on the next frame.
        public static void Tap()
        {
            Input.QueueTap();
        }

        // Clicks the active Button named so, if it is interactable; false when nothing was clicked.
        public static bool Click(string name)
        {
            GameObject go = GameObject.Find(name);
            Button button = go != null ? go.GetComponent<Button>() : null;
            if (button == null || !button.IsActive() || !button.interactable) return false;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(go);
            Deliver(() => button.onClick.Invoke());
            return true;
        }

        // Drags the ScrollRect named so to a horizontal normalized position, with the drag events.
        public static bool Drag(string name, float position)
        {
            GameObject go = GameObject.Find(name);
            ScrollRect scrollRect = go != null ? go.GetComponent<ScrollRect>() : null;
            if (scrollRect == null || !scrollRect.IsActive()) return false;
            PointerEventData data = new PointerEventData(EventSystem.current);
            foreach (IBeginDragHandler h in Handlers<IBeginDragHandler>(go)) Deliver(() => h.OnBeginDrag(data));
            scrollRect.horizontalNormalizedPosition = position;
            foreach (IEndDragHandler h in Handlers<IEndDragHandler>(go)) Deliver(() => h.OnEndDrag(data));
            return true;
        }

        // Moves the Scrollbar named so to a value; its onValueChanged listeners hear a change.
        public static bool Slide(string name, float value)
        {
            GameObject go = GameObject.Find(name);
            Scrollbar scrollbar = go != null ? go.GetComponent<Scrollbar>() : null;
            if (scrollbar == null || !scrollbar.IsActive() || !scrollbar.interactable) return false;
            Deliver(() => scrollbar.value = value);
            return true;
        }

        static List<T> Handlers<T>(GameObject go) where T : class
        {
            List<T> found = new List<T>();
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                if (b is T handler && b.isActiveAndEnabled) found.Add(handler);
            }
            return found;
        }

        // Like Unity's event system, an exception in a handler is logged, not thrown.
        static void Deliver(Action call)
        {
            try { call(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
