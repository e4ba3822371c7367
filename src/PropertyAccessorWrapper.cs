/*
 * Adapts an Outlook PropertyAccessor to IPropertyAccessorWrapper. GetProperty and SetProperty let
 * failures propagate, while the Safe variants catch them: deleting logs the error, and reading
 * returns null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using Microsoft.Office.Interop.Outlook;

namespace teldeRa
{
    [ExcludeFromCodeCoverage]
    public class PropertyAccessorWrapper : IPropertyAccessorWrapper
    {
        private readonly Microsoft.Office.Interop.Outlook.PropertyAccessor mAccessor;

        public static IPropertyAccessorWrapper Create(object oAccessor)
        {
            return new PropertyAccessorWrapper(oAccessor);
        }

        private PropertyAccessorWrapper(object oAccessor)
        {
            // An argument that is not a PropertyAccessor leaves mAccessor null, so every later
            // call fails; only the Safe methods absorb that.
            mAccessor = oAccessor as PropertyAccessor;
        }

        public object GetProperty(string sName)
        {
            return mAccessor.GetProperty(sName);
        }

        public void SetProperty(string sName, object oValue)
        {
            mAccessor.SetProperty(sName, oValue);
        }

        public void SafeDeleteProperty(string sName)
        {
            try
            {
                mAccessor.DeleteProperty(sName);
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Common, ex, ex.Message);
            }
        }

        public object SafeGetProperty(string sName)
        {
            object oValue = null;
            try
            {
                // Exceptions are discarded without logging, so a missing property and a failed
                // read both come back as null.
                oValue = mAccessor.GetProperty(sName);
            }
            catch
            {
            }
            return oValue;
        }
    }
}
