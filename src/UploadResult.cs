/*
 * Carries the outcome of one upload: the destination, the imported document and a success flag.
 */
using daldaTia.IWInterfaces;

namespace teldeRa
{
    public class UploadResult
    {
        public object DestinationObject { get; set; }

        public object ImportedDocument { get; set; }

        public bool Success { get; set; }
        public UploadResult(IWFolder destination, object document, bool success)
        {
            DestinationObject = destination;
            ImportedDocument = document;
            Success = success;
        }
        public UploadResult()
        {
        }
        /// <summary>
        /// Returns a new instance on each read, so changing one failed result never affects
        /// another.
        /// </summary>
        public static UploadResult FailedResult
        {
            get
            {
                return new UploadResult(null, null, false);
            }
        }
    }
}
