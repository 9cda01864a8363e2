/*
 * Fetches the bytes at a URL on an Android AsyncTask background thread. RunInBackground reads the
 * whole response into memory and returns it. Any exception turns into a null result, which the
 * caller reading the result takes as no image.
 */
using Android.Graphics;
using Android.OS;
using System;
using Java.Net;
using Java.IO;

namespace MiniPOS.Droid
{
    public class DownloadImageTask : AsyncTask<string, string, byte[]>
    {
        protected override byte[] RunInBackground(params string[] @params)
        {
            try
            {
                // Only the first parameter is used as the URL.
                URL url = new URL(@params[0]);
                URLConnection connection = url.OpenConnection();
                connection.Connect();
                int lengthOfFile = connection.ContentLength;

                // download the file; a response without a length (-1), e.g. a chunked one, is read
                // through the default 8 KB buffer
                InputStream input = new BufferedInputStream(url.OpenStream(),
                        lengthOfFile > 0 ? lengthOfFile : 8192);

                ByteArrayOutputStream output = new ByteArrayOutputStream();

                byte[] b = new byte[1024];
                long total = 0;
                int count = 0;

                // Reads 1 KB chunks until Read returns -1 at end of stream; each write copies only
                // count bytes, since the last read usually fills part of the buffer.
                while ((count = input.Read(b)) != -1)
                {
                    total += count;
                    output.Write(b, 0, count);
                }

                byte[] result = output.ToByteArray();

                // flushing output
                output.Flush();

                // closing streams
                output.Close();
                input.Close();

                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected override void OnPostExecute(byte[] result)
        {
            base.OnPostExecute(result);
        }
    }
}
