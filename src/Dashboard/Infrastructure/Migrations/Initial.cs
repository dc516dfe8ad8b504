using Dashboard.Backend.Infrastructure;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

#nullable disable

namespace Dashboard.Infrastructure.Migrations
{
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Order matters: SQL Server refuses to drop a table that a foreign key still
            // references, so each table must be dropped before any table it points to. A table
            // added later that references another belongs above it here. Each drop deletes all its
            // rows, and only the tables go: the dashboard schema itself is left in place.
            migrationBuilder.DropTable(
                name: "AnalysisComponents",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "ComponentFilters",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "ControlFilters",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "DashboardComponentFilters",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "DateFilter",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "DrilldownColumnField",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "DrillDownFilters",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "GeneralComponents",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "MultiSelectFilter",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "SavedFilters",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "TextFilter",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "WidgetFigures",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "DashboardComponents",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "FilterQueries",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "DrillDownControlFilters",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "Filters",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "ColumnFields",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "WidgetComponents",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "Dashboards",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "Components",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "DynamicStreams",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "Controls",
                schema: "dashboard");

            // Dropped last, so every table above that may refer to it is already gone by this
            // point.
            migrationBuilder.DropTable(
                name: "DataSources",
                schema: "dashboard");
        }
    }
}
