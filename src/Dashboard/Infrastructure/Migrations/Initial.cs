/*
 * Changes a database schema through an Entity Framework Core migration. Up creates two wide
 * per-customer tables, AnalysisHistories and AnalysisResults, and Down drops those two and then 23
 * tables in the dashboard schema. EF Core's migration runner calls Up when the migration is
 * applied and Down when it is reverted. Neither method reads or writes rows; each MigrationBuilder
 * call only records an operation, and the provider turns it into SQL in the order the calls are
 * made. The two created tables carry the same 204 columns in the same order, but AnalysisHistories
 * is declared with SQLite type names and AnalysisResults with SQL Server type names.
 */
using Dashboard.Backend.Infrastructure;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

#nullable disable
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Dashboard.Infrastructure.Migrations
{
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // AnalysisHistories stores one row per analysis snapshot, with a required CustomerNo,
            // AnalysisDate and RegistDate and nullable measurements. The measurements form two
            // parallel series of the same shape. Each has summary columns (Vpm, VpmInDay,
            // LastMachineTypes and the Last* value and date pairs) and 30 numbered slots, each
            // slot a triple of an Mc string of up to 20 characters and two integers. The first
            // series uses plain names, Daily1Mc to Daily30Mc. The second appends 2 to the summary
            // names and uses Daily2_1Mc to Daily2_30Mc, so Daily2Mc is slot 2 of the first series.
            // LastIcnt, AnalytCnt16 and AnalytCnt31 sit between the series.
            migrationBuilder.CreateTable(
                name: "AnalysisHistories",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CustomerNo = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    AnalysisDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    ICnt = table.Column<decimal>(type: "decimal(5,1)", nullable: true),
                    Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    LastMachineTypes = table.Column<string>(type: "TEXT", maxLength: 10, nullable: true),
                    LastOpenDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    LastVpm = table.Column<int>(type: "INTEGER", nullable: true),
                    LastVpmOpenDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    LastVpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    LastVpmInDayOpenDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Daily1Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily1Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily1VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily3Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily3Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily3VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily4Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily4Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily4VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily5Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily5Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily5VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily6Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily6Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily6VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily7Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily7Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily7VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily8Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily8Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily8VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily9Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily9Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily9VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily10Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily10Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily10VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily11Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily11Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily11VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily12Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily12Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily12VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily13Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily13Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily13VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily14Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily14Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily14VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily15Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily15Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily15VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily16Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily16Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily16VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily17Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily17Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily17VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily18Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily18Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily18VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily19Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily19Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily19VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily20Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily20Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily20VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily21Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily21Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily21VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily22Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily22Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily22VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily23Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily23Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily23VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily24Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily24Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily24VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily25Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily25Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily25VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily26Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily26Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily26VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily27Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily27Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily27VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily28Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily28Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily28VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily29Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily29Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily29VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily30Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily30Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily30VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    LastIcnt = table.Column<decimal>(type: "decimal(3,1)", nullable: true),
                    AnalytCnt16 = table.Column<int>(type: "INTEGER", nullable: true),
                    AnalytCnt31 = table.Column<int>(type: "INTEGER", nullable: true),
                    Vpm2 = table.Column<int>(type: "INTEGER", nullable: true),
                    VpmInDay2 = table.Column<int>(type: "INTEGER", nullable: true),
                    LastMachineTypes2 = table.Column<string>(type: "TEXT", maxLength: 10, nullable: true),
                    LastOpenDate2 = table.Column<DateTime>(type: "TEXT", nullable: true),
                    LastVpm2 = table.Column<int>(type: "INTEGER", nullable: true),
                    LastVpmOpenDate2 = table.Column<DateTime>(type: "TEXT", nullable: true),
                    LastVpmInDay2 = table.Column<int>(type: "INTEGER", nullable: true),
                    LastVpmInDayOpenDate2 = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Daily2_1Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_1Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_1VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_2Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_2Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_2VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_3Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_3Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_3VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_4Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_4Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_4VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_5Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_5Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_5VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_6Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_6Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_6VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_7Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_7Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_7VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_8Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_8Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_8VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_9Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_9Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_9VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_10Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_10Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_10VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_11Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_11Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_11VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_12Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_12Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_12VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_13Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_13Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_13VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_14Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_14Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_14VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_15Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_15Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_15VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_16Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_16Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_16VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_17Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_17Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_17VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_18Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_18Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_18VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_19Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_19Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_19VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_20Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_20Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_20VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_21Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_21Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_21VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_22Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_22Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_22VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_23Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_23Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_23VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_24Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_24Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_24VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_25Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_25Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_25VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_26Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_26Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_26VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_27Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_27Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_27VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_28Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_28Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_28VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_29Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_29Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_29VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_30Mc = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Daily2_30Vpm = table.Column<int>(type: "INTEGER", nullable: true),
                    Daily2_30VpmInDay = table.Column<int>(type: "INTEGER", nullable: true),
                    RegistDate = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The key is Id, which is declared INTEGER with Sqlite:Autoincrement, so the
                    // SQLite provider emits INTEGER PRIMARY KEY AUTOINCREMENT. SQLite then gives
                    // each new row an id larger than any the table has ever held: after rows 1, 2
                    // and 3 are inserted and row 3 is deleted, the next insert gets 4, not 3. No
                    // other unique constraint or index is declared, so one CustomerNo and
                    // AnalysisDate may appear in many rows. SQLite treats the declared types as
                    // affinities only, so maxLength and the decimal precisions are not enforced,
                    // and DateTime values are kept as TEXT that raw SQL compares as strings.
                    table.PrimaryKey("PK_AnalysisHistories", x => x.Id);
                });

            // AnalysisResults repeats the AnalysisHistories layout, 204 columns in the same order,
            // with three differences of name or size. CustomerNo allows up to 100 characters
            // instead of 50, the date column is AnalystDate rather than AnalysisDate, and the
            // first count is Icnt rather than ICnt. Code that moves rows between the two tables by
            // column name must map these three by hand. LastMachineTypes and LastMachineTypes2 are
            // fixed-length nchar(10), which SQL Server pads with trailing spaces. A stored "AB" is
            // therefore read back as "AB" plus eight spaces, and a C# equality test against the
            // unpadded string fails.
            migrationBuilder.CreateTable(
                name: "AnalysisResults",
                columns: table => new
                {
                    Id = table.Column<decimal>(type: "decimal(20,0)", nullable: false),
                    CustomerNo = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: false),
                    AnalystDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    Icnt = table.Column<decimal>(type: "decimal(5,1)", nullable: true),
                    Vpm = table.Column<int>(type: "int", nullable: true),
                    VpmInDay = table.Column<int>(type: "int", nullable: true),
                    LastMachineTypes = table.Column<string>(type: "nchar(10)", fixedLength: true, maxLength: 10, nullable: true),
                    LastOpenDate = table.Column<DateTime>(type: "datetime2", nullable: true),
                    LastVpm = table.Column<int>(type: "int", nullable: true),
                    LastVpmOpenDate = table.Column<DateTime>(type: "datetime2", nullable: true),
                    LastVpmInDay = table.Column<int>(type: "int", nullable: true),
                    LastVpmInDayOpenDate = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Daily1Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily1Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily1VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily3Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily3Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily3VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily4Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily4Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily4VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily5Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily5Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily5VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily6Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily6Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily6VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily7Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily7Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily7VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily8Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily8Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily8VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily9Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily9Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily9VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily10Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily10Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily10VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily11Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily11Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily11VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily12Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily12Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily12VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily13Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily13Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily13VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily14Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily14Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily14VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily15Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily15Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily15VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily16Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily16Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily16VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily17Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily17Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily17VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily18Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily18Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily18VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily19Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily19Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily19VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily20Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily20Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily20VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily21Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily21Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily21VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily22Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily22Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily22VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily23Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily23Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily23VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily24Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily24Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily24VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily25Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily25Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily25VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily26Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily26Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily26VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily27Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily27Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily27VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily28Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily28Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily28VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily29Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily29Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily29VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily30Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily30Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily30VpmInDay = table.Column<int>(type: "int", nullable: true),
                    LastIcnt = table.Column<decimal>(type: "decimal(3,1)", nullable: true),
                    AnalytCnt16 = table.Column<int>(type: "int", nullable: true),
                    AnalytCnt31 = table.Column<int>(type: "int", nullable: true),
                    Vpm2 = table.Column<int>(type: "int", nullable: true),
                    VpmInDay2 = table.Column<int>(type: "int", nullable: true),
                    LastMachineTypes2 = table.Column<string>(type: "nchar(10)", fixedLength: true, maxLength: 10, nullable: true),
                    LastOpenDate2 = table.Column<DateTime>(type: "datetime2", nullable: true),
                    LastVpm2 = table.Column<int>(type: "int", nullable: true),
                    LastVpmOpenDate2 = table.Column<DateTime>(type: "datetime2", nullable: true),
                    LastVpmInDay2 = table.Column<int>(type: "int", nullable: true),
                    LastVpmInDayOpenDate2 = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Daily2_1Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_1Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_1VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_2Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_2Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_2VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_3Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_3Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_3VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_4Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_4Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_4VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_5Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_5Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_5VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_6Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_6Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_6VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_7Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_7Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_7VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_8Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_8Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_8VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_9Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_9Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_9VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_10Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_10Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_10VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_11Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_11Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_11VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_12Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_12Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_12VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_13Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_13Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_13VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_14Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_14Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_14VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_15Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_15Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_15VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_16Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_16Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_16VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_17Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_17Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_17VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_18Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_18Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_18VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_19Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_19Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_19VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_20Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_20Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_20VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_21Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_21Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_21VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_22Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_22Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_22VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_23Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_23Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_23VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_24Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_24Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_24VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_25Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_25Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_25VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_26Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_26Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_26VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_27Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_27Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_27VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_28Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_28Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_28VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_29Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_29Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_29VpmInDay = table.Column<int>(type: "int", nullable: true),
                    Daily2_30Mc = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: true),
                    Daily2_30Vpm = table.Column<int>(type: "int", nullable: true),
                    Daily2_30VpmInDay = table.Column<int>(type: "int", nullable: true),
                    RegistDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // The key is Id, a decimal(20,0) column that holds whole numbers of up to 20
                    // digits; that covers every ulong value up to 18446744073709551615. No
                    // identity or autoincrement annotation is attached, so the database generates
                    // no key. An insert without an Id breaks the NOT NULL rule, and a repeated Id
                    // breaks the primary key. The measurement decimals are checked by SQL Server
                    // as well. Icnt is decimal(5,1), at most 9999.9, and LastIcnt is decimal(3,1),
                    // at most 99.9, so a LastIcnt of 100.0 is rejected with an arithmetic overflow
                    // instead of being stored.
                    table.PrimaryKey("PK_AnalysisResults", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down removes AnalysisHistories first and AnalysisResults second. Up declares no
            // foreign key between them, so their relative order carries no dependency. DropTable
            // removes a table's rows together with its definition, so reverting this migration
            // discards every stored analysis snapshot and result.
            migrationBuilder.DropTable(
                name: "AnalysisHistories");

            // This is the second and last drop of a table created by Up; every drop after it names
            // the dashboard schema explicitly.
            migrationBuilder.DropTable(
                name: "AnalysisResults");

            // Each remaining drop is qualified with schema dashboard, because a bare name would
            // resolve in the connection's default schema. The drops run as separate statements in
            // the listed order. A relational database refuses to drop a table while another
            // table's foreign key still references it, so any table added to this list has to come
            // after every table whose keys point at it.
            migrationBuilder.DropTable(
                name: "AnalysisComponents",
                schema: "dashboard");

            // ComponentFilters is dropped by its plural name inside schema dashboard, before the
            // Components and Filters tables that come later in the list.
            migrationBuilder.DropTable(
                name: "ComponentFilters",
                schema: "dashboard");

            // ControlFilters is removed here, well ahead of Controls, which is the second-to-last
            // drop of the method.
            migrationBuilder.DropTable(
                name: "ControlFilters",
                schema: "dashboard");

            // DashboardComponentFilters is dropped before DashboardComponents and Dashboards,
            // which the list removes further down.
            migrationBuilder.DropTable(
                name: "DashboardComponentFilters",
                schema: "dashboard");

            // DateFilter is one of the few singular table names in the list, with
            // MultiSelectFilter and TextFilter below. The string must match the stored table name,
            // so a plural spelling would address a different table.
            migrationBuilder.DropTable(
                name: "DateFilter",
                schema: "dashboard");

            // DrilldownColumnField is spelled with a lower-case d in "down" and a singular
            // "Field", unlike DrillDownFilters and ColumnFields. Each string is passed to the
            // database as written, so on a case-sensitive database only the exact stored spelling
            // matches.
            migrationBuilder.DropTable(
                name: "DrilldownColumnField",
                schema: "dashboard");

            // DrillDownFilters comes before DrillDownControlFilters, which is dropped later, after
            // FilterQueries.
            migrationBuilder.DropTable(
                name: "DrillDownFilters",
                schema: "dashboard");

            // GeneralComponents is dropped before Components, one of the last tables removed.
            migrationBuilder.DropTable(
                name: "GeneralComponents",
                schema: "dashboard");

            // MultiSelectFilter uses the singular form, like DateFilter and TextFilter, and is
            // dropped before the plural Filters table.
            migrationBuilder.DropTable(
                name: "MultiSelectFilter",
                schema: "dashboard");

            // SavedFilters is dropped here, ahead of FilterQueries and Filters further down.
            migrationBuilder.DropTable(
                name: "SavedFilters",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "TextFilter",
                schema: "dashboard");

            // WidgetFigures is dropped before WidgetComponents, which comes later in the list.
            migrationBuilder.DropTable(
                name: "WidgetFigures",
                schema: "dashboard");

            // DashboardComponents is dropped only after DashboardComponentFilters and
            // AnalysisComponents have gone, and before Dashboards and Components.
            migrationBuilder.DropTable(
                name: "DashboardComponents",
                schema: "dashboard");

            migrationBuilder.DropTable(
                name: "FilterQueries",
                schema: "dashboard");

            // DrillDownControlFilters follows DrillDownFilters and ControlFilters, which were
            // removed earlier, and precedes Filters and Controls.
            migrationBuilder.DropTable(
                name: "DrillDownControlFilters",
                schema: "dashboard");

            // Filters is dropped after every other filter-named table in the list, so moving it
            // earlier changes which tables still exist when it is removed.
            migrationBuilder.DropTable(
                name: "Filters",
                schema: "dashboard");

            // ColumnFields is dropped after DrilldownColumnField, which was removed earlier in the
            // list.
            migrationBuilder.DropTable(
                name: "ColumnFields",
                schema: "dashboard");

            // WidgetComponents follows WidgetFigures and precedes Components.
            migrationBuilder.DropTable(
                name: "WidgetComponents",
                schema: "dashboard");

            // Dashboards is dropped after DashboardComponents and DashboardComponentFilters, near
            // the end of the list.
            migrationBuilder.DropTable(
                name: "Dashboards",
                schema: "dashboard");

            // Components is dropped after every component-named table above it:
            // AnalysisComponents, ComponentFilters, DashboardComponentFilters, GeneralComponents,
            // DashboardComponents and WidgetComponents.
            migrationBuilder.DropTable(
                name: "Components",
                schema: "dashboard");

            // DynamicStreams is among the last three drops, after all of the filter, component and
            // dashboard tables.
            migrationBuilder.DropTable(
                name: "DynamicStreams",
                schema: "dashboard");

            // Controls follows ControlFilters and DrillDownControlFilters, which the list removes
            // earlier.
            migrationBuilder.DropTable(
                name: "Controls",
                schema: "dashboard");

            // DataSources is the final drop, so once Down completes without error none of the 23
            // dashboard-schema tables named here remains. The dashboard schema itself stays,
            // because Down makes no DropSchema call.
            migrationBuilder.DropTable(
                name: "DataSources",
                schema: "dashboard");
        }
    }
}
