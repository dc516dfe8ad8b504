/*
 * Returns a fixed stacked column chart option template as a string. Normal stacking piles each
 * category's series values into one column, and the y axis starts at zero.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;

namespace Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.StackedChart
{
    public class StackedChartConfigurationBuilderResolver : IChartConfigurationBuilder
    {

        /// <summary>
        /// Every call gives the same output, and no state is read.
        /// </summary>
        public string GenerateConfiguration()
        {
            // Doubled quotes become single in this verbatim string. The shared HTML tooltip lists
            // every series value with one decimal, and the export entry's onClick calls
            // window.PieChartComponent.component.viewChartData. Categories and series are left
            // null.
            return @"{
    ""chart"": {
        ""type"": ""column""
    },
    ""title"": {
        ""text"": """"
    },
    ""subtitle"": {
        ""text"": """"
    },
    ""xAxis"": {
        ""categories"": null,
        ""crosshair"": true
    },
    ""yAxis"": {
        ""min"": 0,
        ""title"": {
            ""text"": """"
        }
    },
    ""tooltip"": {
        ""headerFormat"": ""<span style=\""font-size:10px\"">{point.key}</span><table>"",
        ""pointFormat"": ""<tr><td style=\""color:{series.color};padding:0\"">{series.name}: </td><td style=\""padding:0\""><b>{point.y:.1f}</b></td></tr>"",
        ""footerFormat"": ""</table>"",
        ""shared"": true,
        ""useHTML"": true
    },
    ""exporting"": {
        ""buttons"": {
            ""contextButton"": {
                ""menuItems"": [
                    {
                        ""text"": ""<a mat-raised-button color=\""primary\"" onClick=\""window.PieChartComponent.component.viewChartData({that})\"">View Chart Data </a>""
                    }
                ]
            }
        }
    },
    ""plotOptions"": {
        ""column"": {
            ""stacking"": ""normal"",
            ""pointPadding"": 0.2,
            ""borderWidth"": 0,
            ""events"": {},
            ""series"": {
                ""cursor"": ""pointer""
            }
        }
    },
    ""series"": null
}";
        }
    }

}
