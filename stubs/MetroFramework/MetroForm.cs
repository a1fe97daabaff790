// Stand-in for MetroFramework (MetroModernUI), which no registry serves here:
// a MetroForm is a plain Windows Forms window, without the Metro look.
namespace MetroFramework.Forms
{
    public class MetroForm : System.Windows.Forms.Form
    {
    }
}
