using System.Windows.Forms;

namespace IxreZa.Wartung
{
    public class FormWartung : Form
    {
    }
}
