/*
 * A view model exposing only the control name "Notifications" and no other state.
 */
using IHydro.InterfaceClasses;
using IHydro.MVVMBaseClasses;
using IHydro.Tools;

namespace IHydro.ViewModels
{
  public class Notification : ObservableObject, IHydroControls
  {
    public string Name {get{return "Notifications";}}
  }
}
