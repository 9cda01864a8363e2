using DataModel;
using System;
using System.Collections.Generic;
using ZXing.QrCode;
using ZXing;
using ZXing.QrCode.Internal;
using EscPos.EpsonCommands;

namespace MiniPOS.Droid
{
    /// <summary>
    /// Encodes text as a QR code and returns a GS v 0 raster command for an ESC/POS printer.
    /// </summary>
    public class ImageQrCode : IImageQr
    {
        public static BarcodeFormat CurrentFormat = BarcodeFormat.QR_CODE;
        public byte[] PrintQr(string data, int size)
        {
            ByteMatrix byteMatrix = null;

            try
            {
                var hints = new Dictionary<EncodeHintType, object>();
                hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8");
                // Level Q restores about 25% damaged modules. The UTF-8 hint keeps non-ASCII text
                // intact.
                var code = Encoder.encode(data, ErrorCorrectionLevel.Q, hints);
                byteMatrix = code.Matrix;

            }
            catch (WriterException)
            {
                throw new Exception("Nije moguće napraviti / encode QR kod");
            }

            if (byteMatrix == null)
            {
                // With no matrix, only the 8-byte header with zero width and height is returned.
                return initGSv0Command(0, 0);
            }

            int matrixWidth = byteMatrix.Width;
            int matrixHeight = byteMatrix.Height;

            // Each module becomes multiX by multiX dots. For example, size 200 with a 25-module
            // matrix gives multiX 8, so the code is 200 dots wide.
            int multiX = (int)Math.Round(((float)size / matrixWidth), 0);

            int width = matrixWidth * multiX;
            int height = matrixHeight * multiX;

            // Each raster byte holds 8 horizontal dots, so the width rounds up: 200 dots need 25
            // bytes and 201 need 26.
            int bytesByLine = (int)Math.Ceiling(width / (float)8);
            const int bitsByByte = 8;
            // Position in the command where the next row is written, right after the 8 header bytes
            int lastByte = 8;
            // Check if bitmapp is TOO BIG to convert to visural command
            if (multiX < 1)
            {
                // For example, size 10 with a 25-module matrix rounds 0.4 to 0, so only an empty
                // header is sent.
                return initGSv0Command(0, 0);
            }

            // Create initial GSv0 command with all params
            byte[] resultBytes = initGSv0Command(bytesByLine, height);

            for (int row = 0; row < matrixHeight; row++)
            {
                // Row to print comands
                byte[] rowBytes = new byte[bytesByLine];
                // Starts at -1 so the first bit advances to module 0. Padding bits past the matrix
                // width stay light.
                int currentBitmapX = -1;
                // Count how many Bitmap bits are copied to the current byte
                int currentByteXBitPosition = multiX;
                bool bytePixelColor = false;  // true = dark, false = light
                for (int byteCount = 0; byteCount < bytesByLine; byteCount++)
                {
                    // Byte that will be printed as part of command
                    byte currentPrintByte = 0; // Default
                    for (int bitPosition = 0; bitPosition < bitsByByte; bitPosition++)
                    {
                        // Go to next bytemap bit
                        if (currentByteXBitPosition == multiX)
                        {
                            // Move to next X bitmap position
                            currentBitmapX++;
                            // Set bytemap value if it's still in bitmap
                            bytePixelColor = currentBitmapX < matrixWidth && byteMatrix[currentBitmapX, row] == 1;
                            currentByteXBitPosition = 0;
                        }
                        // Set printByte bit value if current pixel is dark
                        if (bytePixelColor)
                        {
                            // The leftmost dot of each byte goes to bit 7, because the raster data
                            // is read most significant bit first.
                            currentPrintByte = (byte)(currentPrintByte | (1 << 7 - bitPosition));
                        }
                        // Update printX bit position
                        currentByteXBitPosition++;
                    }
                    // After all bits for current byte copied to print comand move to rowByte
                    rowBytes[byteCount] = currentPrintByte;
                }
                // Copy part of command to main to print it later
                for (int addY = 0; addY < multiX; addY++)
                {
                    // Each matrix row is written multiX times, so the vertical scale matches the
                    // horizontal one.
                    Array.Copy(rowBytes, 0, resultBytes, lastByte, rowBytes.Length);
                    lastByte += rowBytes.Length;
                }
            }
            return resultBytes;
        }

        /// <summary>
        /// The command is an 8-byte header followed by bytesByLine × height data bytes. Width and
        /// height are sent as low and high bytes, so each must stay below 65536. For example, 300
        /// bytes per line gives 44 and 1.
        /// </summary>
        public static byte[] initGSv0Command(int bytesByLine, int bitmapHeight)
        {
            int countR = bytesByLine / 256;
            int countL = bytesByLine - (countR * 256);
            int heightR = bitmapHeight / 256;
            int heightL = bitmapHeight - (heightR * 256);
            // GS v 0 - Start command
            byte[] startCommandBytes = new byte[8 + (bytesByLine * bitmapHeight)];
            startCommandBytes[0] = 0x1D; // GS
            startCommandBytes[1] = 0x76; // v
            startCommandBytes[2] = 0x30; // 0  When 0x30, scale is normal
            startCommandBytes[3] = 0x00; // m - Bitmap printing mode
            startCommandBytes[4] = (byte)countL;
            startCommandBytes[5] = (byte)countR;
            startCommandBytes[6] = (byte)heightL;
            startCommandBytes[7] = (byte)heightR;

            return startCommandBytes;
        }
    }
}
