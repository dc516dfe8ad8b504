/*
 * Returns a fixed JSON template for a column chart. Titles and subtitle are empty, the x-axis
 * categories and the series are null, and the y axis starts at 0. The shared HTML tooltip prints
 * each series value to one decimal. The column plot options set padding to 0.2, remove the border
 * and use a pointer cursor. The export menu holds one item whose markup calls viewChartData on
 * window.PieChartComponent.component with a {that} placeholder.
 */
using Dashboard.Backend.Domain.Interfaces.Resolvers;

namespace Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.ColumnChart;

public class ColumnChartConfigurationBuilderResolver : IChartConfigurationBuilder
{
    public string GenerateConfiguration()
    {
        return
            "{\r\n\t\"chart\": {\r\n\t\t\"type\": \"column\"\r\n\t},\r\n\t\"title\": {\r\n        \"text\": \"\"\r\n    },\r\n    \"subtitle\": {\r\n        \"text\": \"\"\r\n    },\r\n\t\"xAxis\": {\r\n\t\t\"categories\": null,\r\n\t\t\"crosshair\": true\r\n\t},\r\n\t\"yAxis\": {\r\n\t\t\"min\": 0,\r\n\t\t\"title\": {\r\n\t\t\t\"text\": \"\"\r\n\t\t}\r\n\t},\r\n\t\"tooltip\": {\r\n\t\t\"headerFormat\": \"<span style=\\\"font-size:10px\\\">{point.key}</span><table>\",\r\n\t\t\"pointFormat\": \"<tr><td style=\\\"color:{series.color};padding:0\\\">{series.name}: </td><td style=\\\"padding:0\\\"><b>{point.y:.1f}</b></td></tr>\",\r\n\t\t\"footerFormat\": \"</table>\",\r\n\t\t\"shared\": true,\r\n\t\t\"useHTML\": true\r\n\t},\r\n\t\"exporting\": {\r\n\t\t\"buttons\": {\r\n\t\t\t\"contextButton\": {\r\n\t\t\t\t\"menuItems\": [\r\n\t\t\t\t\t{\r\n\t\t\t\t\t\t\"text\": \"<a mat-raised-button color=\\\"primary\\\" onClick=\\\"window.PieChartComponent.component.viewChartData({that})\\\">View Chart Data </a>\"\r\n\t\t\t\t\t}\r\n\t\t\t\t]\r\n\t\t\t}\r\n\t\t}\r\n\t},\r\n\t\"plotOptions\": {\r\n\t\t\"column\": {\r\n\t\t\t\"pointPadding\": 0.2,\r\n\t\t\t\"borderWidth\": 0,\r\n\t\t\t\"events\": {},\r\n\t\t\t\"series\": {\r\n\t\t\t\t\"cursor\": \"pointer\"\r\n\t\t\t}\r\n\t\t}\r\n\t},\r\n\t\"series\": null\r\n}";
    }
}
