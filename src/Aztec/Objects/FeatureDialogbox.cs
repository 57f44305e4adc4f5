using RENNONEX.Core.Interfaces;
using RENNONEX.Core.Localization;

namespace Aztec.Objects
{
    /// <summary>
    /// The slot machine's feature dialog: Win shows the feature's total win (PunkteGewinn), End the
    /// free games played without a win (FreeSpins), Retrigger the free games added (FreeSpins).
    /// Hide(true) hides it at once (the end splash covers it), Hide(false) fades it out.
    /// </summary>
    public class FeatureDialogbox : FeatureMessageBox
    {
        public int PunkteGewinn;
        public int FreeSpins;

        public FeatureDialogbox(IWidgetManager manager, IWidget parent)
            : base(manager, parent, "Games/Aztec/Textures/Feature/featuredlg", true)
        {
        }

        /// <summary>
        /// PunkteGewinn and FreeSpins are read at this call, so set them first. There is no open
        /// flag, so every call opens the box.
        /// </summary>
        public void Show(FeatureDlgType type)
        {
            switch (type)
            {
                case FeatureDlgType.Win:
                    // Win and End both use the feature end text and differ only in the number.
                    Open((int)type, PunkteGewinn.ToString(), MultiLanguageSupport.GetLocalizedString("status_feature_end"));
                    break;
                case FeatureDlgType.End:
                    Open((int)type, FreeSpins.ToString(), MultiLanguageSupport.GetLocalizedString("status_feature_end"));
                    break;
                case FeatureDlgType.Retrigger:
                    // The "+" marks free games added, not the total.
                    Open((int)type, "+" + FreeSpins, MultiLanguageSupport.GetLocalizedString("status_feature_retrigger"));
                    break;
            }
        }

        public void Hide(bool immediately)
        {
            Close(immediately);
        }
    }
}
