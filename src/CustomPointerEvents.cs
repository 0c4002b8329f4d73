/*
 * Pointer callbacks a handler can implement; each receives the InputHandle behind the event.
 */
using UnityEngine.EventSystems;

/// <summary>
/// A grab handler receives start, update and end calls and reports grabOnPressed through a
/// property.
/// </summary>
public interface ICustomPointerGrabEvent : IEventSystemHandler {
    bool grabOnPressed { get; }
    void OnStartGrab(InputHandle handle);
    void OnUpdateGrab(InputHandle handle);
    void OnEndGrab(InputHandle handle);
}

public interface ICustomPointerOutEvent : IEventSystemHandler {
    void OnPointerOut(InputHandle handle);
}

public interface ICustomPointerOverEvent : IEventSystemHandler {
    void OnPointerOver(InputHandle handle);
}

public interface ICustomPointerDownEvent : IEventSystemHandler {
    void OnPointerDown(InputHandle handle);
}

public interface ICustomPointerPressEvent : IEventSystemHandler {
    void OnPointerPressed(InputHandle handle);
}

public interface ICustomPointerUpEvent : IEventSystemHandler {
    void OnPointerUp(InputHandle handle);
}

public interface ICustomPointerClickEvent : IEventSystemHandler {
    void OnPointerClicked(InputHandle handle);
}
