/*
 * Holds shared currency and date format strings plus fixed app identifiers. The fields are static
 * but neither const nor readonly, so any code can reassign them.
 */
namespace MiniPOS
{
    public class SystemConstant
    {
        public SystemConstant()
        {

        }
        public static string LastedSyncKey = "MiniPOSSync";
        /// <summary>
        /// Formats 1234.5 as 1,234.50 under the invariant culture; the group and decimal marks
        /// follow the culture used when formatting.
        /// </summary>
        public static string VN_CURRENCY_FORMAT = "#,##0.00";
        /// <summary>
        /// This pattern is identical to DATE_FORMAT_DDMMYYYY below.
        /// </summary>
        public static string DEFAULT_DATETIME_FORMAT = "dd.MM.yyyy";
        public static string DATE_FORMAT_DDMM = "dd/MM";
        public static string DATE_TIME_YYYYMMDD = "yyyyMMdd HH:mm:ss";
        public static string ANDROID_PACKAGE = "com.studiodld.dldpos";
        public static string IOS_APP_ID = "0000000000";
        public static string FACE_BOOK_PAGE_LINK = "https://www.facebook.com/studiodld";
        public static string DATE_FORMAT_DDMMYYYY = "dd.MM.yyyy";
    }
}
