/*
 * Returns a fixed pie chart option template as a string, with a legend that has no margin or
 * padding, a tooltip showing percentage and count, and pie slices that can be selected and appear
 * in the legend.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;

namespace Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.PieChart
{
    public class PieChartConfigurationBuilderResolver : IChartConfigurationBuilder
    {

        /// <summary>
        /// Each call builds the same string, and nothing depends on input.
        /// </summary>
        public string GenerateConfiguration()
        {
            // This is a verbatim string, so doubled quotes come out single. Percentages show with
            // one decimal and data labels are off. The one series keeps data null, with empty name
            // and CNT fields.
            return @"{   
	""title"": {
        ""text"": """"
    },
    ""subtitle"": {
        ""text"": """"
    },
    ""legend"": {
        ""margin"": 0,
        ""padding"": 0
    },
    ""chart"": {
        ""plotBackgroundColor"": null,
        ""plotBorderWidth"": null,
        ""plotShadow"": false,
        ""type"": ""pie""
    },
    ""tooltip"": {
        ""pointFormat"": ""Percentage: <b>{point.percentage:.1f}%</b> Count: <b>{point.y}</b> ""
    },
    ""exporting"": {
        ""buttons"": {
            ""contextButton"": {
                ""menuItems"": [
                    {
                        ""text"": """",
                        ""<a mat-raised-button color="": ""primary"",
                        ""onClick="": ""window.PieChartComponent.component.viewChartData({that})"",
                        "">View Chart Data </a>"": """"
                    }
                ]
            }
        }
    },
    ""plotOptions"": {
        ""pie"": {
            ""allowPointSelect"": true,
            ""cursor"": ""pointer"",
            ""dataLabels"": {
                ""enabled"": false,
                ""format"": ""<b>{point.name}</b>: {point.percentage:.1f} %"",
                ""useHTML"": true
            },
            ""events"": {},
            ""showInLegend"": true
        }
    },
    ""series"": [
        {
            ""data"": null,
            ""name"": """",
            ""CNT"": """"
        }
    ]
}";
        }
    }

}
