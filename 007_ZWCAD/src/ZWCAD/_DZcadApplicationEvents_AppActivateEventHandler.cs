/*
 * Defines a parameterless, void-returning delegate type for use as an event callback.
 */
namespace ZWCAD {
    public delegate void _DZcadApplicationEvents_AppActivateEventHandler();
}
