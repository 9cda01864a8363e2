using System;
using System.Linq;
using System.Security.Cryptography;

namespace MiniPOS.Helpers
{
    /// <summary>
    /// Builds GUIDs whose first six bytes are a millisecond timestamp, so the string form sorts by
    /// creation time.
    /// </summary>
    public class SequentialGuidGenerator : IGuidGenerator
    {
        private static readonly RandomNumberGenerator RandomNumberGenerator = RandomNumberGenerator.Create();

        public Guid Create()
        {
            // Random 10 bytes
            var randomBytes = new byte[10];
            RandomNumberGenerator.GetBytes(randomBytes);

            // Timestamp
            var timestampBytes = BitConverter.GetBytes(DateTime.UtcNow.Ticks / 10000L);
            // Big-endian order puts the most significant time bytes first.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(timestampBytes);
            }

            var guidBytes = new byte[16];

            // Skips the two highest bytes and keeps the low 48 bits of the millisecond count.
            Buffer.BlockCopy(timestampBytes, 2, guidBytes, 0, 6);
            Buffer.BlockCopy(randomBytes, 0, guidBytes, 6, 10);

            // If formatting as a string, we have to reverse the order
            // of the Data1 and Data2 blocks on little-endian systems.
            if (BitConverter.IsLittleEndian)
            {
                // The Guid byte constructor stores Data1 and Data2 little-endian, so these are
                // reversed to keep the timestamp first in the string.
                Array.Reverse(guidBytes, 0, 4);
                Array.Reverse(guidBytes, 4, 2);
            }

            return new Guid(guidBytes);
        }
    }
}
