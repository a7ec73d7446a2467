/*
 * Fixed default values and identifiers for tracking: a default integer and string, a tablet size
 * figure, and the current shop type and feedback source.
 */
using Elroria.Core.Tracking;

namespace PELSALIA.AoK
{
    public static class TrackingConstants
    {
        public const int DefaultInteger = 0;
        public const string DefaultString = "";
        public const float TabletSize = 6.0f;
        public const ShopType CurrentShopType = ShopType.Shop3;

        public const FeedbackSource TrackingSourceId = FeedbackSource.Publisher5;
    }
}
