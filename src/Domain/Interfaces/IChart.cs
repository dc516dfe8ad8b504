/*
 * A chart configuration that also carries its ChartTypeEnum chart type.
 */
using Dashboard.Backend.Domain.Models.Enums;

namespace Dashboard.Backend.Domain.Interfaces
{
    public interface IChart : IChartConfiguration
    {
        public ChartTypeEnum ChartType { get; set; }
    }
}
