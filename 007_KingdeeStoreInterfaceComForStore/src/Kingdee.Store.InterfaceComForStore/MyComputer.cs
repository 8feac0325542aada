/*
 * Exposes the Visual Basic Computer device object under the project's My namespace, hidden from
 * editor completion lists.
 */
namespace Kingdee.Store.InterfaceComForStore.My {

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal class MyComputer : global::Microsoft.VisualBasic.Devices.Computer {
    }
}
