// Stand-in for the VS2015 light theme: DockPanelSuite 3.1.1 shows no document under its default
// theme, and no theme package is served. This one takes the default theme's factories.
namespace WeifenLuo.WinFormsUI.Docking
{
    public class VS2015LightTheme : ThemeBase
    {
        public VS2015LightTheme()
        {
            var standard = new DockPanel().Theme.Extender;
            foreach (var property in typeof(DockPanelExtender).GetProperties())
            {
                property.SetValue(Extender, property.GetValue(standard));
            }
        }
    }
}
