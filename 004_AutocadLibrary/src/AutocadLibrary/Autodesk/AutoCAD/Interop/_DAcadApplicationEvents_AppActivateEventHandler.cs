using System.Runtime.InteropServices;

namespace Autodesk.AutoCAD.Interop
{
  [TypeIdentifier("E2077CF2-3573-4E66-B1DC-01118675056D", "Autodesk.AutoCAD.Interop._DAcadApplicationEvents_AppActivateEventHandler")]
  public delegate void _DAcadApplicationEvents_AppActivateEventHandler();
}
