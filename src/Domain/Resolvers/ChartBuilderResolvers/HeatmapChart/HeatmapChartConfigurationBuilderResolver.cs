/*
 * Returns a fixed heatmap option template with map navigation buttons at the bottom and a color
 * axis that starts at zero.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;

namespace Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.HeatmapChart
{
    public class HeatmapChartConfigurationBuilderResolver : IChartConfigurationBuilder
    {

        public string GenerateConfiguration()
        {
            // In this verbatim string each doubled quote becomes a single quote, and series is
            // left null.
            return @"{
    chart: {
      
    },
    
    ""title"": {
    ""text"": """"
       },
    
    subtitle: {
        text: 'Source map: <a href=""https://code.highcharts.com/mapdata/custom/world.topo.json"">World, medium resolution</a>'
    },
    
    mapNavigation: {
        enabled: true,
        buttonOptions: {
            verticalAlign: 'bottom'
        }
    },
    
    colorAxis: {
        min: 0
    },
    ""series"": null
}";
        }
    }

}
