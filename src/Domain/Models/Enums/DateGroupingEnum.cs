/*
 * Each grouping carries a general format, an Oracle format and a SQL Server entry through
 * ChartBuilderResolverHelper attributes. Every SQL Server entry except Day's is an expression with
 * a {x} placeholder.
 */
using System.ComponentModel;
using static Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers.ChartBuilderResolverHelper;

namespace Dashboard.Backend.Domain.Models.Enums;

public enum DateGroupingEnum
{
    [DateFormat("dd-MM-yyyy")]
    [DateOracleFormat("dd-MM-yyyy")]
    [DateSqlFormat("dd-MM-yyyy")]
    [Description("Day")]
    Day = 1,
    /// <summary>
    /// The SQL Server expression does not pad week numbers, so week 3 becomes '3-' followed by the
    /// year.
    /// </summary>
    [DateFormat("WW-yyyy")]
    [DateOracleFormat("WW-yyyy")]
    [DateSqlFormat("CAST(DATEPART(WEEK, {x}) AS VARCHAR) + '-' + CAST(YEAR({x}) AS VARCHAR)")]
    [Description("Week")]
    Week = 2,
    [DateFormat("M-yyyy")]
    [DateOracleFormat("MM-yyyy")]
    [DateSqlFormat("FORMAT({x}, 'MM-yyyy')")]
    [Description("Month")]
    Month = 3, 
    [DateFormat("yyyy")]
    [DateOracleFormat("yyyy")]
    [DateSqlFormat("FORMAT({x}, 'yyyy')")]
    [Description("Year")]
    Year = 4,
    [DateFormat("dd hh:00 tt")]
    [DateOracleFormat("dd HH24:00:00")]
    [DateSqlFormat("FORMAT({x}, 'dd HH:00:00')")]
    [Description("Hourly")]
    Hourly = 5
}
