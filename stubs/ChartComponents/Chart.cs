// Stand-in for the third-party chart component library that the package registers in the toolbox:
// a library with a control and a component, so the example host has something to load.
using System.ComponentModel;
using System.Windows.Forms;

namespace ChartComponents
{
    /// <summary>A chart control that draws nothing.</summary>
    public class Chart : Control
    {
    }

    /// <summary>A component that holds the data a chart shows.</summary>
    [DisplayName("Chart Data Source")]
    public class ChartDataSource : Component
    {
    }
}
