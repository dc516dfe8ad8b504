/*
 * Creates an Oracle table from an uploaded spreadsheet and registers it as a dynamic stream. The
 * handler checks the table and column names, reads the first worksheet into batches of INSERT ALL
 * text, creates the table with the included columns plus UploadDate, and loads every batch in one
 * PL/SQL block. It then sends CreateStreamCommand. If anything after the name checks fails, the
 * table is dropped if it exists and a generic error is thrown.
 */
using ClosedXML.Excel;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Interfaces.Strategies;
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Helpers;
using Dashboard.Backend.Service.Stream.Commands.CreateStream;
using Dashboard.Dto.DynamicStream;
using Dashboard.Dto.Enums;
using MediatR;
using System.Text;
using System.Text.RegularExpressions;

namespace Dashboard.Backend.Service.Stream.Commands.CreateStreamFromFile;

public record CreateStreamFromFileCommand(CreateStreamFromFileUploadDto Model) : IRequest<DynamicStreamDto>;

public class CreateStreamFromFileCommandHandler : IRequestHandler<CreateStreamFromFileCommand, DynamicStreamDto>
{
    private readonly IQueryRunnerStrategy _queryResolverStrategy;
    private readonly IRepository<DataSource> _dataSourceRepository;
    private readonly IMediator _mediator;

    /// <summary>
    /// {TableName} and {TableFields} are filled once per file, and {recordData} once per row.
    /// </summary>
    private static readonly string InsertPatern = "INTO {TableName} ({TableFields}) VALUES ({recordData})";
    /// <summary>
    /// Requires a letter followed by letters, digits, _, $ or #. For example, SALES_Q1 matches, but
    /// 1SALES and MY-TABLE do not. Names are matched against it before they are placed into SQL
    /// text.
    /// </summary>
    private static readonly Regex IdentifierPattern = new Regex("^[A-Za-z][A-Za-z0-9_$#]*$");
    public CreateStreamFromFileCommandHandler(IQueryRunnerStrategy queryResolverStrategy, IRepository<DataSource> dataSourceRepository, IMediator mediator)
    {
        _queryResolverStrategy = queryResolverStrategy;
        _dataSourceRepository = dataSourceRepository;
        _mediator = mediator;
    }

    public async Task<DynamicStreamDto> Handle(CreateStreamFromFileCommand request, CancellationToken cancellationToken)
    {
        var dataSource = await _dataSourceRepository.FindByKey(request.Model.DataSourceId);


        IQueryRunner queryResolver = _queryResolverStrategy.Create(dataSource.DataSourceEnum);

        if (!IdentifierPattern.IsMatch(request.Model.TableName))
            throw new Exception("Table name is not valid");

        // Oracle keeps unquoted identifiers in upper case, so the name is upper-cased to match
        // user_tables.
        string tableExistQuery = $"SELECT table_name FROM user_tables WHERE table_name = '{request.Model.TableName.ToUpper()}'";

        var tableExistResult = await queryResolver.ExcuteQuery(tableExistQuery, dataSource.ConnectionString, []);

        if (tableExistResult.Count > 0)
            throw new Exception("There is a table with the same name, table name must be unique");

        // Names are upper-cased before the uniqueness check, so Amount and AMOUNT count as
        // duplicates.
        var columnNames = request.Model.Header
            .Where(x => x.IncludeColumn)
            .Select(x => x.ColumnName.ToUpper()).ToList();

        if (columnNames.Any(x => !IdentifierPattern.IsMatch(x)))
            throw new Exception("Column names are not valid");

        var areAllColumnNamesUnique = columnNames.Count == columnNames.Distinct().Count();

        if (!areAllColumnNamesUnique)
            throw new Exception("All column names must be unique from each other");

        try
        {
            // The file is read and all insert text is built before the table exists. Inside this
            // call, columnNames gets UploadDate appended.
            var tableData = GetTableDataSqlStatment(request.Model.FileId,
                                                    request.Model.TableName.ToUpper(),
                                                    columnNames,
                                                    request.Model.Header);

            var tableColumns = request.Model.Header
                .Where(x=>x.IncludeColumn)
                .Select(x => x.ColumnName.ToUpper() + " " + ColumnType(x.ColumnType)).ToList();

            // adding uploade data field
            tableColumns.Add("UploadDate DATE");

            string tableCreationQuery = $@"BEGIN
    EXECUTE IMMEDIATE 'CREATE TABLE {request.Model.TableName.ToUpper()} (
            {string.Join(",\n\t", tableColumns)}
        )';
END;";

            await queryResolver.ExcuteQuery(tableCreationQuery,
                                            dataSource.ConnectionString,
                                            []);


            // All batches run in one block whose handler issues ROLLBACK and re-raises. A failing
            // row therefore undoes the rows this block already inserted, and the error reaches the
            // catch below.
            var insertDataTransaction = new StringBuilder();
            insertDataTransaction.AppendLine("BEGIN");
            // A sheet with no data rows gives no batches, and a block needs a statement before
            // EXCEPTION.
            if (tableData.Count == 0) insertDataTransaction.AppendLine("NULL;");

            tableData.ForEach(x => insertDataTransaction.AppendLine(@$"
INSERT ALL
    {x}
SELECT 1 FROM dual;"));


            insertDataTransaction.AppendLine(@"EXCEPTION
  WHEN OTHERS THEN
    ROLLBACK;
    RAISE;
END;");


            await queryResolver.ExcuteQuery(insertDataTransaction.ToString(),
                                                dataSource.ConnectionString,
                                                []);

            // No Id or column lists are set here, and CreateStreamHandler turns a Guid.Empty Id
            // into a new one and null lists into empty ones.
            var newStreamModel = new DynamicStreamDetailsDto
            {
                StreamNameAr = request.Model.StreamNameAr,
                StreamNameEn = request.Model.StreamNameEn,
                TableName = request.Model.TableName,
                TableShortName = request.Model.TableShortName,
                DataSourceId = request.Model.DataSourceId,
            };

            // Create new dynamic stream
            return await _mediator.Send(new CreateStreamCommand(newStreamModel));

        }
        catch (Exception)
        {
            // Any failure in the try, including one from CreateStreamCommand, ends up here. The
            // original exception is replaced by a generic one, or by the rollback error if the
            // drop itself fails.
            var checkTableCreated = await queryResolver.ExcuteQuery(tableExistQuery,
                                                dataSource.ConnectionString,
                                                []);
            if (checkTableCreated.Count > 0)
            {
                try
                {
                    var dropTableQuery = @$"BEGIN
    EXECUTE IMMEDIATE 'DROP TABLE {request.Model.TableName.ToUpper()}';
END;";

                    await queryResolver.ExcuteQuery(dropTableQuery,
                                                    dataSource.ConnectionString,
                                                    []);
                }
                catch
                {
                    throw new Exception("Error rolling back creating stream table");
                }
            }

            throw new Exception("Error creating stream table");
        }
    }


    /// <summary>
    /// Returns one string per batch of up to 200 rows. Row 1 is treated as the header, and Columns
    /// is indexed by sheet column, so Header needs an entry for every used column.
    /// </summary>
    private static List<string> GetTableDataSqlStatment(string FileName, string TableName, List<string> TableFields, List<TableColumnsDto> Columns)
    {
        int RecordsPerQuery = 200;
        var statments = new List<string>();
        var basePath = Path.GetFullPath("UploadStream");
        // A null FileName resolves to basePath itself and fails the check, because a trailing
        // separator is required. A name such as ../x resolves outside the folder and also fails.
        var path = Path.GetFullPath(Path.Combine(basePath, FileName ?? ""));
        if (!path.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            throw new Exception("File name is not valid");

        using XLWorkbook workbook = new XLWorkbook(path);
        workbook.Unprotect();
        IXLWorksheet worksheet = workbook.Worksheets.First();

        int rows = worksheet.LastRowUsed().RowNumber();
        int columns = worksheet.LastColumnUsed().ColumnNumber();

        // adding upload date as the last field
        TableFields.Add("UploadDate");

        ExcelHelper.CheckColumnConvertedFromStringToDate(worksheet, Columns);

        var insertStatment = InsertPatern.Replace("{TableName}", TableName)
                                .Replace("{TableFields}", string.Join(", ", TableFields));
        // Trace for 450 used rows: the first pass appends rows 2 to 201 and leaves j at 202. Then
        // j-- and the loop's j++ restore 202. The later batches cover rows 202 to 401 and 402 to
        // 450; in the last batch, passes beyond row 450 add nothing.
        for (int j = 2; j <= rows; j++)
        {
            var currentInsertRecords = new StringBuilder();
            int count = 0;
            while (count < RecordsPerQuery)
            {
                var insertValueFieldBlock = new StringBuilder();
                for (int k = 1; k <= columns; k++)
                {
                    if (!Columns[k - 1].IncludeColumn)
                        continue;

                    if (j > rows)
                        continue;

                    var cell = worksheet.Cell(j, k);
                    // Blank or whitespace-only cells become NULL whatever the column type.
                    if (string.IsNullOrWhiteSpace(cell.Value.ToString()))
                    {
                        insertValueFieldBlock.Append($"NULL, ");
                        continue;
                    }

                    // Dimensions are quoted, with single quotes doubled and line feeds removed. A
                    // measure that parses as a double is written bare; otherwise it is quoted.
                    // Dates go through TO_DATE with an MM/DD/YYYY HH24:MI:SS mask.
                    insertValueFieldBlock.Append(Columns[k - 1].ColumnType switch
                    {
                        ColumnTypeEnumDto.DIMENSION => $"'{cell.Value.ToString()!.Replace("'", "''").Replace("\n", "")}', ",
                        ColumnTypeEnumDto.MESURE => double.TryParse(cell.Value.ToString(), out _)
                            ? $"{cell.Value}, "
                            : $"'{cell.Value.ToString()!.Replace("'", "''")}', ",
                        ColumnTypeEnumDto.DATE_DIMENSION => $"TO_DATE('{ExcelHelper.GetDateTimeUsingFormat(cell.Value, Columns[k - 1])}', 'MM/DD/YYYY HH24:MI:SS'), ",
                        _ => throw new NotImplementedException(),
                    });

                }

                // Each row gets its own DateTime.Now timestamp, formatted with the invariant
                // culture to match the DD/MM/YYYY HH24:MI:SS mask.
                if (j <= rows)
                {
                    // adding upload date
                    insertValueFieldBlock.Append($"TO_DATE('{DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)}', 'DD/MM/YYYY HH24:MI:SS')");

                    currentInsertRecords.AppendLine(insertStatment.Replace("{recordData}", insertValueFieldBlock.ToString()));
                    j++;
                }
                count++;
            }
            statments.Add(currentInsertRecords.ToString());
            j--;
        }

        return statments;
    }

    /// <summary>
    /// Any other enum value throws, which inside the try leads to the generic creation error.
    /// </summary>
    private static string ColumnType(ColumnTypeEnumDto ColumnDataType)
    {
        return ColumnDataType switch
        {
            ColumnTypeEnumDto.DIMENSION => "NVARCHAR2(2000)",
            ColumnTypeEnumDto.DATE_DIMENSION => "DATE",
            ColumnTypeEnumDto.MESURE => "NUMBER",
            _ => throw new NotImplementedException(),
        };
    }
}
