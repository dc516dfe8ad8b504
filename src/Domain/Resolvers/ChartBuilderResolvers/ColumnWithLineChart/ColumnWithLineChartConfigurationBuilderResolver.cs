/*
 * Returns a fixed JSON template for a combined column and line chart. It sets xy zoom, empty
 * titles, one x axis with null categories and two y axes with plain {value} labels, the first on
 * the opposite side. It also sets a shared tooltip, null series and defaultMode true.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;

namespace Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.ColumnWithLineChart;

public class ColumnWithLineChartConfigurationBuilderResolver:IChartConfigurationBuilder
{
    public string GenerateConfiguration()
    {
        return
            "{\r\n\t\"chart\": {\r\n\t\t\"zoomType\": \"xy\"\r\n\t},\r\n\t\"title\": {\r\n        \"text\": \"\"\r\n    },\r\n    \"subtitle\": {\r\n        \"text\": \"\"\r\n    },\r\n\t\"xAxis\": [\r\n\t\t{\r\n\t\t\t\"categories\": null,\r\n\t\t\t\"crosshair\": true\r\n\t\t}\r\n\t],\r\n\t\"yAxis\": [\r\n\t\t{\r\n\t\t\t\"title\": {\r\n\t\t\t\t\"text\": \"\"\r\n\t\t\t},\r\n\t\t\t\"labels\": {\r\n\t\t\t\t\"format\": \"{value}\"\r\n\t\t\t},\r\n\t\t\t\"opposite\": true\r\n\t\t},\r\n\t\t{\r\n\t\t\t\"labels\": {\r\n\t\t\t\t\"format\": \"{value}\"\r\n\t\t\t},\r\n\t\t\t\"title\": {\r\n\t\t\t\t\"text\": \"\"\r\n\t\t\t}\r\n\t\t}\r\n\t],\r\n\t\"tooltip\": {\r\n\t\t\"shared\": true\r\n\t},\r\n\t\"series\": null,\r\n\t\"defaultMode\": true\r\n}";
    }
}
