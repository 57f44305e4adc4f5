using System;

namespace RENNONEX.UI
{
    /// <summary>
    /// Arguments of SlotGameBar2.OnButtonClick: the button that was clicked.
    /// </summary>
    public class SlotGameBarEventArgs2 : EventArgs
    {
        /// <summary>
        /// A plain field, so handlers read it directly without a property.
        /// </summary>
        public SlotGameBarButton2 Button;
    }
}
