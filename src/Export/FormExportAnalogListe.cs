using System.Windows.Forms;

namespace IxreZa.Export
{
    public class FormExportAnalogListe : Form
    {
    }
}
