using System.Windows.Forms;

namespace teldeRa
{
    /// <summary>
    /// A label whose accessibility can be switched on by its form; Control keeps IsAccessible
    /// protected.
    /// </summary>
    public class CustomLabel : Label
    {
        public new bool IsAccessible
        {
            get { return base.IsAccessible; }
            set { base.IsAccessible = value; }
        }
    }
}
