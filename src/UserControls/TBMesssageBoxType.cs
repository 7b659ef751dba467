/*
 * Declares the two message-box kinds, YesNo and Info.
 */
using System.Windows.Forms;

namespace Melsarex.UserControls
{
    public enum TBMesssageBoxType {YesNo,Info,}
   
}
