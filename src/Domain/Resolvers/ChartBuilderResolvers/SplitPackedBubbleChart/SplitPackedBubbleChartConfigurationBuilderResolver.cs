/*
 * Returns a fixed split packed bubble option template as a string. Bubble sizes run from 50% to
 * 100% over a z range of 0 to 1000, and the layout splits series apart while keeping them from
 * interacting.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;

namespace Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.SplitPackedBubbleChart
{
    public class SplitPackedBubbleChartConfigurationBuilderResolver : IChartConfigurationBuilder
    {

        /// <summary>
        /// Each call returns the same text, and no input is read.
        /// </summary>
        public string GenerateConfiguration()
        {
            // Doubled quotes become single in this verbatim string. The tooltip shows point name
            // and value, and bubbles can be dragged between series. Data labels show the point
            // name only where y is above 250, and series is left null.
            return @"{
    ""chart"": {
        ""type"": ""packedbubble""
    },
	""title"": {
        ""text"": """"
    },
    ""subtitle"": {
        ""text"": """"
    },
    ""tooltip"": {
        ""headerFormat"": null,
        ""pointFormat"":""<b>{point.name}:</b> {point.value}"",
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
    plotOptions: {
        packedbubble: {
            minSize: '50%',
            maxSize: '100%',
            zMin: 0,
            zMax: 1000,
            layoutAlgorithm: {
                gravitationalConstant: 0.05,
                splitSeries: true,
                seriesInteraction: false,
                dragBetweenSeries: true,
                parentNodeLimit: true
            },
            dataLabels: {
                enabled: true,
                format: '{point.name}',
                filter: {
                    property: 'y',
                    operator: '>',
                    value: 250
                },
                style: {
                    color: 'black',
                    textOutline: 'none',
                    fontWeight: 'normal'
                }
            }
        }
    },
    ""series"": null
    }";
        }
    }

}
