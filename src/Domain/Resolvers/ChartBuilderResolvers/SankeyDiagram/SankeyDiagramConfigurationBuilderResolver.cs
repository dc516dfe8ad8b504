/*
 * Returns a fixed Sankey diagram option template as a string, with one series whose points use the
 * keys from, to and weight.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;

namespace Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.SankeyDiagram
{
    public class SankeyDiagramConfigurationBuilderResolver : IChartConfigurationBuilder
    {

        public string GenerateConfiguration()
        {
            // Doubled quotes become single in this verbatim string. Link and node tooltips show
            // weights and node sums with two decimals, and nodes and data are left null.
            return @"{
   
    ""title"": {
        ""text"": """"
    },
    ""subtitle"": {
        ""text"": """"
    },
""tooltip"": {
    ""headerFormat"": null,
    ""pointFormat"":""{point.fromNode.name} \u2192 {point.toNode.name}: {point.weight:.2f}"",
    ""nodeFormat"": ""{point.name}: {point.sum:.2f}""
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
     ""series"": [{
    ""keys"": [""from"", ""to"", ""weight""],
    ""nodes"": null,
    ""data"": null,
    ""type"": ""sankey"",
    ""name"": ""Sankey diagram""
}]

}";
        }
    }

}
