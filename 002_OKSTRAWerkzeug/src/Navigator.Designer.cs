namespace OKSTRAWerkzeug
{
    public partial class Navigator
    {
        private void InitializeComponent()
        {
        }
    }
}
