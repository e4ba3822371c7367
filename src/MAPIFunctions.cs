/*
 * Converts a binary MAPI property value into an uppercase hex string with two characters per byte.
 */
using System;
using System.Text;

namespace teldeRa
{
    public static class MAPIFunctions
    {

        /// <summary>
        /// For bytes {0x0A, 0xFF} the result is '0AFF'. Null, a value that is not a byte array, or
        /// any exception gives an empty string.
        /// </summary>
        public static string MapiBinaryPropValToString(object binaryPropVal)
        {
            string entryId = string.Empty;

            try
            {
                if (binaryPropVal != null)
                {
                    StringBuilder structuredBinaryVal = new StringBuilder();

                    byte[] binaryVal = binaryPropVal as byte[];
                    for (int i = 0, iMax = binaryVal.Length; i < iMax; i++)
                    {
                        int val = Convert.ToInt32(binaryVal[i].ToString());
                        string hexVal = string.Format("{0:X2}", val);
                        structuredBinaryVal.Append(hexVal);
                    }

                    entryId = structuredBinaryVal.ToString();
                }
            }
            catch
            {
            }

            return entryId;
        }
    }

}
