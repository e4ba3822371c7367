/*
 * Gets, sets and deletes properties addressed by a name string.
 */
namespace teldeRa
{
    public interface IPropertyAccessorWrapper
    {
        object GetProperty(string sName);
        void SetProperty(string sName, object oValue);
        void SafeDeleteProperty(string sName);
        object SafeGetProperty(string sName);
    }
}
