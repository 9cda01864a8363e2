using System;

namespace MiniPOS.Helpers
{
    public static class Generator
    {
        private static readonly IGuidGenerator GuidGenerator = new SequentialGuidGenerator();

        /// <summary>
        /// A new row Id; the keys sort by the time they were made.
        /// </summary>
        public static string GenerateKey()
        {
            return GuidGenerator.Create().ToString();
        }

        /// <summary>
        /// A purchase order number from the current time, e.g. 20240131143005.
        /// </summary>
        public static string GenerateOrderNo()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmss");
        }
    }
}
