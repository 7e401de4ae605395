/*
 * Loads the tabbed page from XAML and opens it on its fifth tab instead of the first.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace App
{
 [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedPagemain : TabbedPage
    {
        public TabbedPagemain()
        {
            InitializeComponent();

            // This runs after InitializeComponent, which fills Children, and the five MoveNext
            // calls below stop on the fifth page.
            var children = Children.GetEnumerator();
            children.MoveNext();
            children.MoveNext();
            children.MoveNext();
            children.MoveNext();
            children.MoveNext();
            CurrentPage = children.Current;
        }
    }
}
