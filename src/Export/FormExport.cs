using System.Windows.Forms;

namespace IxreZa.Export
{
    public class FormExport : Form
    {
    }
}
