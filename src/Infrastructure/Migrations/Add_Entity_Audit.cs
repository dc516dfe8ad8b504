/*
 * Adds nullable audit columns to seventeen tables in the dashboard schema and removes them again
 * on rollback. Up makes 93 AddColumn calls. Fourteen tables each get six columns: CreatedAt,
 * CreatedBy, CreatedName, UpdatedAt, UpdatedBy and UpdatedName. Filters, Dashboards and Controls
 * each get only CreatedAt, CreatedName and UpdatedName. Down walks the same tables in the same
 * order and drops exactly what Up added, so applying and then reverting the migration leaves each
 * table's column set as it was. No call reads or writes row data, so the calls do not depend on
 * one another.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Dashboard.Backend.Infrastructure.Migrations
{
    public partial class Add_Entity_Audit : Migration
    {
        /// <summary>
        /// EF Core runs this when the migration is applied. The count is 14 tables × 6 columns + 3
        /// tables × 3 columns = 93 new columns. Each call gives the schema, table, column name,
        /// store type and nullability explicitly, so the result does not depend on provider
        /// conventions. Every column is nullable, so existing rows need no default value and can be
        /// altered in place. Any column added here must be dropped in Down, or reverting leaves it
        /// behind.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The generic argument is the non-nullable DateTime, but `nullable: true` makes the
            // database column allow NULL. Rows that exist before this runs therefore read back
            // CreatedAt as NULL, and an entity property mapped here must accept null to load them.
            // If WidgetFigures already has a CreatedAt column, the ALTER TABLE fails and the
            // migration stops at this call.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "WidgetFigures",
                type: "datetime2",
                nullable: true);

            // Guid is stored as SQL Server's 16-byte uniqueidentifier. No foreign key or index is
            // created on it here, so the database does not check the stored id against any other
            // table. Existing rows start with NULL, just as the date column does.
            migrationBuilder.AddColumn<Guid>(
                name: "CreatedBy",
                schema: "dashboard",
                table: "WidgetFigures",
                type: "uniqueidentifier",
                nullable: true);

            // nvarchar(max) holds unbounded Unicode text. A column of this type cannot be a key
            // column of a SQL Server index, so filtering or sorting on it efficiently would need a
            // bounded length first. Old rows start with NULL, not an empty string.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "WidgetFigures",
                type: "nvarchar(max)",
                nullable: true);

            // This gets the same nullable datetime2 shape as CreatedAt. Because neither column is
            // backfilled, a pre-existing row has both timestamps NULL rather than equal values.
            // Code comparing them has to handle that case.
            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "WidgetFigures",
                type: "datetime2",
                nullable: true);

            // This pairs with CreatedBy above and uses the same uniqueidentifier type without a
            // constraint. A row updated after the migration can have UpdatedBy set while CreatedBy
            // is still NULL from before.
            migrationBuilder.AddColumn<Guid>(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "WidgetFigures",
                type: "uniqueidentifier",
                nullable: true);

            // This is the last of the six WidgetFigures columns. Its block of six AddColumn calls
            // is matched by six DropColumn calls at the start of Down.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "WidgetFigures",
                type: "nvarchar(max)",
                nullable: true);

            // SavedFilters gets the full set of six columns, with the same types and nullability
            // as WidgetFigures. The six calls below are mirrored one for one in Down.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "SavedFilters",
                type: "datetime2",
                nullable: true);

            // This is a nullable uniqueidentifier with no foreign key. Its value is not checked
            // against any user table.
            migrationBuilder.AddColumn<Guid>(
                name: "CreatedBy",
                schema: "dashboard",
                table: "SavedFilters",
                type: "uniqueidentifier",
                nullable: true);

            // Unbounded nullable text. Existing SavedFilters rows read NULL here until something
            // writes a value.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "SavedFilters",
                type: "nvarchar(max)",
                nullable: true);

            // Nullable datetime2 with no default. Existing rows start with NULL, the same as
            // CreatedAt.
            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "SavedFilters",
                type: "datetime2",
                nullable: true);

            // This mirrors CreatedBy: nullable, and no constraint is created on it.
            migrationBuilder.AddColumn<Guid>(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "SavedFilters",
                type: "uniqueidentifier",
                nullable: true);

            // This completes the six SavedFilters columns. Down drops the same six names from this
            // table.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "SavedFilters",
                type: "nvarchar(max)",
                nullable: true);

            // Filters receives only three columns: CreatedAt, CreatedName and UpdatedName. It gets
            // no CreatedBy, UpdatedAt or UpdatedBy here. Down drops the same three, so any other
            // columns on Filters are untouched by this migration in either direction.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "Filters",
                type: "datetime2",
                nullable: true);

            // This is a nullable nvarchar(max), the same as the name columns on the fully audited
            // tables, so queries reading CreatedName see one type across all seventeen tables.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "Filters",
                type: "nvarchar(max)",
                nullable: true);

            // This is the last of the three Filters columns. Adding UpdatedBy or UpdatedAt to this
            // table later would need a new migration, because this one is meant to be applied only
            // once.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "Filters",
                type: "nvarchar(max)",
                nullable: true);

            // FilterQueries returns to the full six-column set, with datetime2 timestamps,
            // uniqueidentifier ids and nvarchar(max) names, all nullable.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "FilterQueries",
                type: "datetime2",
                nullable: true);

            // Nullable id column. No foreign key or index is created on it.
            migrationBuilder.AddColumn<Guid>(
                name: "CreatedBy",
                schema: "dashboard",
                table: "FilterQueries",
                type: "uniqueidentifier",
                nullable: true);

            // The name is stored as free text next to the id. The two values are separate columns,
            // and nothing in this migration keeps them consistent.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "FilterQueries",
                type: "nvarchar(max)",
                nullable: true);

            // Existing FilterQueries rows have both UpdatedAt and CreatedAt as NULL, because
            // neither is backfilled.
            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "FilterQueries",
                type: "datetime2",
                nullable: true);

            // This is a nullable uniqueidentifier, matching CreatedBy on this table.
            migrationBuilder.AddColumn<Guid>(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "FilterQueries",
                type: "uniqueidentifier",
                nullable: true);

            // This closes the FilterQueries block. Down removes these six columns in the same
            // order.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "FilterQueries",
                type: "nvarchar(max)",
                nullable: true);

            // DynamicStreams gets all six audit columns. The table name must match the existing
            // table exactly in the dashboard schema, or SQL Server rejects the ALTER TABLE.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "DynamicStreams",
                type: "datetime2",
                nullable: true);

            // Nullable 16-byte id. Rows written before the migration keep NULL here.
            migrationBuilder.AddColumn<Guid>(
                name: "CreatedBy",
                schema: "dashboard",
                table: "DynamicStreams",
                type: "uniqueidentifier",
                nullable: true);

            // Unbounded nullable Unicode text for the creator's name.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "DynamicStreams",
                type: "nvarchar(max)",
                nullable: true);

            // datetime2 stores no time-zone offset, so the column does not record which zone a
            // written value was taken in. Code writing and reading it must agree on one.
            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "DynamicStreams",
                type: "datetime2",
                nullable: true);

            // Nullable id with no constraint, the same as the other UpdatedBy columns.
            migrationBuilder.AddColumn<Guid>(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "DynamicStreams",
                type: "uniqueidentifier",
                nullable: true);

            // This is the sixth DynamicStreams column, so the table gets 6 of the method's 93
            // additions.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "DynamicStreams",
                type: "nvarchar(max)",
                nullable: true);

            // DrillDownFilters gets the full set. The schema name is repeated on every call
            // because each operation names its table independently.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "DrillDownFilters",
                type: "datetime2",
                nullable: true);

            // Nullable uniqueidentifier. No relation to any other table is created.
            migrationBuilder.AddColumn<Guid>(
                name: "CreatedBy",
                schema: "dashboard",
                table: "DrillDownFilters",
                type: "uniqueidentifier",
                nullable: true);

            // Nullable nvarchar(max). Old rows start with NULL.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "DrillDownFilters",
                type: "nvarchar(max)",
                nullable: true);

            // Nullable datetime2 with no default. Only rows written after the migration can have a
            // value here.
            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "DrillDownFilters",
                type: "datetime2",
                nullable: true);

            // This mirrors CreatedBy on DrillDownFilters.
            migrationBuilder.AddColumn<Guid>(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "DrillDownFilters",
                type: "uniqueidentifier",
                nullable: true);

            // This closes the DrillDownFilters block. Its six columns are dropped again in Down.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "DrillDownFilters",
                type: "nvarchar(max)",
                nullable: true);

            // DrillDownControlFilters gets all six columns, the same as its neighbours in this
            // method.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "DrillDownControlFilters",
                type: "datetime2",
                nullable: true);

            // Nullable id column with no constraint.
            migrationBuilder.AddColumn<Guid>(
                name: "CreatedBy",
                schema: "dashboard",
                table: "DrillDownControlFilters",
                type: "uniqueidentifier",
                nullable: true);

            // Nullable unbounded text. It cannot be an index key column as it stands.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "DrillDownControlFilters",
                type: "nvarchar(max)",
                nullable: true);

            // Nullable datetime2. Existing rows stay NULL until updated.
            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "DrillDownControlFilters",
                type: "datetime2",
                nullable: true);

            // Nullable uniqueidentifier, paired with CreatedBy above.
            migrationBuilder.AddColumn<Guid>(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "DrillDownControlFilters",
                type: "uniqueidentifier",
                nullable: true);

            // This is the last of the DrillDownControlFilters additions.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "DrillDownControlFilters",
                type: "nvarchar(max)",
                nullable: true);

            // The table name is used exactly as given, DrilldownColumnField, in both Up and Down.
            // Down must keep that exact spelling to remove the same columns.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "DrilldownColumnField",
                type: "datetime2",
                nullable: true);

            // Nullable id column with no foreign key.
            migrationBuilder.AddColumn<Guid>(
                name: "CreatedBy",
                schema: "dashboard",
                table: "DrilldownColumnField",
                type: "uniqueidentifier",
                nullable: true);

            // Nullable nvarchar(max). Rows that existed before the migration carry NULL.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "DrilldownColumnField",
                type: "nvarchar(max)",
                nullable: true);

            // Nullable datetime2. It is not set from CreatedAt, so both start as NULL on old rows.
            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "DrilldownColumnField",
                type: "datetime2",
                nullable: true);

            // Nullable uniqueidentifier, with the same shape as every other UpdatedBy here.
            migrationBuilder.AddColumn<Guid>(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "DrilldownColumnField",
                type: "uniqueidentifier",
                nullable: true);

            // This closes the six-column block for DrilldownColumnField.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "DrilldownColumnField",
                type: "nvarchar(max)",
                nullable: true);

            // DataSources gets the full six audit columns, all nullable, so adding them does not
            // touch existing data.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "DataSources",
                type: "datetime2",
                nullable: true);

            // The id is stored without a constraint. Any Guid, including one that matches no user,
            // is accepted.
            migrationBuilder.AddColumn<Guid>(
                name: "CreatedBy",
                schema: "dashboard",
                table: "DataSources",
                type: "uniqueidentifier",
                nullable: true);

            // Nullable free-text name. Its length is unbounded.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "DataSources",
                type: "nvarchar(max)",
                nullable: true);

            // Nullable datetime2, not backfilled.
            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "DataSources",
                type: "datetime2",
                nullable: true);

            // Nullable uniqueidentifier, matching CreatedBy.
            migrationBuilder.AddColumn<Guid>(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "DataSources",
                type: "uniqueidentifier",
                nullable: true);

            // This is the last DataSources column, which brings the running total to 6 × 8 + 3 =
            // 51 additions so far.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "DataSources",
                type: "nvarchar(max)",
                nullable: true);

            // Dashboards, like Filters, gets only CreatedAt, CreatedName and UpdatedName. The
            // three matching DropColumn calls in Down leave every other Dashboards column in
            // place.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "Dashboards",
                type: "datetime2",
                nullable: true);

            // Nullable nvarchar(max), typed the same as CreatedName on every other table in this
            // migration.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "Dashboards",
                type: "nvarchar(max)",
                nullable: true);

            // This is the last of the three Dashboards columns. No UpdatedAt or UpdatedBy is added
            // to this table here.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "Dashboards",
                type: "nvarchar(max)",
                nullable: true);

            // DashboardComponents returns to the full six columns with the usual types.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "DashboardComponents",
                type: "datetime2",
                nullable: true);

            // Nullable id with no index or foreign key.
            migrationBuilder.AddColumn<Guid>(
                name: "CreatedBy",
                schema: "dashboard",
                table: "DashboardComponents",
                type: "uniqueidentifier",
                nullable: true);

            // Nullable unbounded text. Old rows read NULL.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "DashboardComponents",
                type: "nvarchar(max)",
                nullable: true);

            // Nullable datetime2 with no default value.
            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "DashboardComponents",
                type: "datetime2",
                nullable: true);

            // Nullable uniqueidentifier, paired with CreatedBy.
            migrationBuilder.AddColumn<Guid>(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "DashboardComponents",
                type: "uniqueidentifier",
                nullable: true);

            // This closes the DashboardComponents block.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "DashboardComponents",
                type: "nvarchar(max)",
                nullable: true);

            // DashboardComponentFilters gets the full set of six audit columns.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "DashboardComponentFilters",
                type: "datetime2",
                nullable: true);

            // Nullable id. The database does not validate it against any table.
            migrationBuilder.AddColumn<Guid>(
                name: "CreatedBy",
                schema: "dashboard",
                table: "DashboardComponentFilters",
                type: "uniqueidentifier",
                nullable: true);

            // Nullable nvarchar(max) for the creator's name.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "DashboardComponentFilters",
                type: "nvarchar(max)",
                nullable: true);

            // Nullable datetime2. Pre-existing rows keep NULL.
            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "DashboardComponentFilters",
                type: "datetime2",
                nullable: true);

            // Nullable uniqueidentifier, matching the other UpdatedBy columns.
            migrationBuilder.AddColumn<Guid>(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "DashboardComponentFilters",
                type: "uniqueidentifier",
                nullable: true);

            // This is the last DashboardComponentFilters column.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "DashboardComponentFilters",
                type: "nvarchar(max)",
                nullable: true);

            // Controls is the third table given only CreatedAt, CreatedName and UpdatedName. Down
            // removes just these three from it.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "Controls",
                type: "datetime2",
                nullable: true);

            // Nullable unbounded text, consistent with the other name columns.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "Controls",
                type: "nvarchar(max)",
                nullable: true);

            // This completes Controls with three columns, bringing the method total to 6 × 11 + 3
            // × 3 = 75 additions at this point.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "Controls",
                type: "nvarchar(max)",
                nullable: true);

            // ControlFilters gets all six columns with the usual nullable types.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "ControlFilters",
                type: "datetime2",
                nullable: true);

            // Nullable uniqueidentifier. No constraint is created.
            migrationBuilder.AddColumn<Guid>(
                name: "CreatedBy",
                schema: "dashboard",
                table: "ControlFilters",
                type: "uniqueidentifier",
                nullable: true);

            // Nullable nvarchar(max). Existing rows hold NULL.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "ControlFilters",
                type: "nvarchar(max)",
                nullable: true);

            // Nullable datetime2 with no default.
            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "ControlFilters",
                type: "datetime2",
                nullable: true);

            // Nullable id, paired with CreatedBy.
            migrationBuilder.AddColumn<Guid>(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "ControlFilters",
                type: "uniqueidentifier",
                nullable: true);

            // This closes ControlFilters.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "ControlFilters",
                type: "nvarchar(max)",
                nullable: true);

            // Components gets the full six audit columns.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "Components",
                type: "datetime2",
                nullable: true);

            // Nullable id. Any Guid value is accepted.
            migrationBuilder.AddColumn<Guid>(
                name: "CreatedBy",
                schema: "dashboard",
                table: "Components",
                type: "uniqueidentifier",
                nullable: true);

            // Nullable free text for the creator name.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "Components",
                type: "nvarchar(max)",
                nullable: true);

            // Nullable datetime2. It is not derived from CreatedAt.
            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "Components",
                type: "datetime2",
                nullable: true);

            // Nullable uniqueidentifier, matching CreatedBy.
            migrationBuilder.AddColumn<Guid>(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "Components",
                type: "uniqueidentifier",
                nullable: true);

            // This is the last Components column.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "Components",
                type: "nvarchar(max)",
                nullable: true);

            // ComponentFilters gets the full six, the same as Components.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "ComponentFilters",
                type: "datetime2",
                nullable: true);

            // Nullable id with no relation created.
            migrationBuilder.AddColumn<Guid>(
                name: "CreatedBy",
                schema: "dashboard",
                table: "ComponentFilters",
                type: "uniqueidentifier",
                nullable: true);

            // Nullable nvarchar(max). Old rows read NULL.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "ComponentFilters",
                type: "nvarchar(max)",
                nullable: true);

            // Nullable datetime2 with no default.
            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "ComponentFilters",
                type: "datetime2",
                nullable: true);

            // Nullable uniqueidentifier.
            migrationBuilder.AddColumn<Guid>(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "ComponentFilters",
                type: "uniqueidentifier",
                nullable: true);

            // This closes ComponentFilters.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "ComponentFilters",
                type: "nvarchar(max)",
                nullable: true);

            // ColumnFields is the seventeenth and last table in Up. It gets all six columns.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                schema: "dashboard",
                table: "ColumnFields",
                type: "datetime2",
                nullable: true);

            // Nullable id column with no constraint.
            migrationBuilder.AddColumn<Guid>(
                name: "CreatedBy",
                schema: "dashboard",
                table: "ColumnFields",
                type: "uniqueidentifier",
                nullable: true);

            // Nullable unbounded text.
            migrationBuilder.AddColumn<string>(
                name: "CreatedName",
                schema: "dashboard",
                table: "ColumnFields",
                type: "nvarchar(max)",
                nullable: true);

            // Nullable datetime2. Old rows stay NULL.
            migrationBuilder.AddColumn<DateTime>(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "ColumnFields",
                type: "datetime2",
                nullable: true);

            // Nullable uniqueidentifier.
            migrationBuilder.AddColumn<Guid>(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "ColumnFields",
                type: "uniqueidentifier",
                nullable: true);

            // This is the final AddColumn, the 93rd: 14 tables × 6 plus 3 tables × 3. Down has
            // exactly one DropColumn for each of these.
            migrationBuilder.AddColumn<string>(
                name: "UpdatedName",
                schema: "dashboard",
                table: "ColumnFields",
                type: "nvarchar(max)",
                nullable: true);
        }

        /// <summary>
        /// EF Core runs this when the migration is reverted. It removes the 93 columns Up added, in
        /// the same table and column order. Because Up created no indexes or constraints on these
        /// columns, each drop stands alone and the order does not matter. Dropping a column
        /// discards its values, so any audit data recorded after Up ran is lost on rollback.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each DropColumn names the schema, table and column to match the corresponding
            // AddColumn. A mismatch in any of them makes SQL Server report that the column does
            // not exist and stops the rollback.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "WidgetFigures");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                schema: "dashboard",
                table: "WidgetFigures");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "WidgetFigures");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "WidgetFigures");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "WidgetFigures");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "WidgetFigures");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "SavedFilters");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                schema: "dashboard",
                table: "SavedFilters");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "SavedFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "SavedFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "SavedFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "SavedFilters");

            // For Filters, only the three columns Up added are dropped. Adding a drop for a column
            // Up never created would fail or remove a column this migration does not own.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "Filters");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "Filters");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "Filters");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "FilterQueries");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                schema: "dashboard",
                table: "FilterQueries");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "FilterQueries");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "FilterQueries");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "FilterQueries");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "FilterQueries");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "DynamicStreams");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                schema: "dashboard",
                table: "DynamicStreams");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "DynamicStreams");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "DynamicStreams");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "DynamicStreams");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "DynamicStreams");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "DrillDownFilters");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                schema: "dashboard",
                table: "DrillDownFilters");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "DrillDownFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "DrillDownFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "DrillDownFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "DrillDownFilters");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "DrillDownControlFilters");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                schema: "dashboard",
                table: "DrillDownControlFilters");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "DrillDownControlFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "DrillDownControlFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "DrillDownControlFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "DrillDownControlFilters");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "DrilldownColumnField");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                schema: "dashboard",
                table: "DrilldownColumnField");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "DrilldownColumnField");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "DrilldownColumnField");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "DrilldownColumnField");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "DrilldownColumnField");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "DataSources");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                schema: "dashboard",
                table: "DataSources");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "DataSources");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "DataSources");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "DataSources");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "DataSources");

            // Dashboards, like Filters, loses just CreatedAt, CreatedName and UpdatedName on
            // rollback, mirroring its three AddColumn calls.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "Dashboards");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "Dashboards");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "Dashboards");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "DashboardComponents");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                schema: "dashboard",
                table: "DashboardComponents");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "DashboardComponents");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "DashboardComponents");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "DashboardComponents");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "DashboardComponents");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "DashboardComponentFilters");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                schema: "dashboard",
                table: "DashboardComponentFilters");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "DashboardComponentFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "DashboardComponentFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "DashboardComponentFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "DashboardComponentFilters");

            // The three Controls drops match the three columns Up gave this table.
            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "Controls");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "Controls");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "Controls");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "ControlFilters");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                schema: "dashboard",
                table: "ControlFilters");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "ControlFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "ControlFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "ControlFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "ControlFilters");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "Components");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                schema: "dashboard",
                table: "Components");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "Components");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "Components");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "Components");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "Components");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "ComponentFilters");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                schema: "dashboard",
                table: "ComponentFilters");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "ComponentFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "ComponentFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "ComponentFilters");

            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "ComponentFilters");

            migrationBuilder.DropColumn(
                name: "CreatedAt",
                schema: "dashboard",
                table: "ColumnFields");

            migrationBuilder.DropColumn(
                name: "CreatedBy",
                schema: "dashboard",
                table: "ColumnFields");

            migrationBuilder.DropColumn(
                name: "CreatedName",
                schema: "dashboard",
                table: "ColumnFields");

            migrationBuilder.DropColumn(
                name: "UpdatedAt",
                schema: "dashboard",
                table: "ColumnFields");

            migrationBuilder.DropColumn(
                name: "UpdatedBy",
                schema: "dashboard",
                table: "ColumnFields");

            // This is the last of the 93 drops. After it, none of the columns added by Up remain
            // on any of the seventeen tables.
            migrationBuilder.DropColumn(
                name: "UpdatedName",
                schema: "dashboard",
                table: "ColumnFields");
        }
    }
}
