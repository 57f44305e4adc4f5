using System;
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
            : base(manager, parent)
        {
        }

        public void Show(FeatureDlgType type)
        {
            switch (type)
            {
                case FeatureDlgType.Win:
                    Open(MultiLanguageSupport.GetLocalizedString("status_feature_end"),
                        String.Format(MultiLanguageSupport.GetLocalizedString("gamepays_feature"), PunkteGewinn));
                    break;
                case FeatureDlgType.End:
                    Open(MultiLanguageSupport.GetLocalizedString("status_feature_end"), FreeSpins + " FREE GAMES PLAYED");
                    break;
                case FeatureDlgType.Retrigger:
                    Open(MultiLanguageSupport.GetLocalizedString("status_feature_retrigger"), "+" + FreeSpins + " FREE GAMES");
                    break;
            }
        }

        public void Hide(bool immediately)
        {
            Close(immediately);
        }
    }
}
