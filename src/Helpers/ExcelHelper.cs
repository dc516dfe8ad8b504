/*
 * Saves uploaded spreadsheets to disk and reads the first worksheet of a workbook to infer a type
 * for each column. GetExcelPreviewFromPath builds a cleaned header and a short text preview from
 * that worksheet. CheckColumnConvertedFromStringToDate takes the column list a caller has edited
 * and, for text columns the caller marked as date-time, picks a parsing format and writes it back
 * into that list. GetDateTimeUsingFormat later uses the stored format to turn cells into one fixed
 * date text. Both readers clean header names the same way, so names a caller sends back match the
 * sheet again.
 */
using ClosedXML.Excel;
using Dashboard.Dto.DynamicStream;
using Dashboard.Dto.Enums;
using System.Text.RegularExpressions;

namespace Dashboard.Backend.Helpers;

public static class ExcelHelper
{
    //EXCEL
    public static string CreateExcelFromStream(string FileName, string DestinationDirectory, Stream stream, bool UseFileName = false)
    {
        try
        {
            // Creates the destination folder on first use, so callers need not prepare it.
            if (!Directory.Exists(DestinationDirectory)) { Directory.CreateDirectory(DestinationDirectory); }

            var RandomPath = Path.GetRandomFileName();
            // The stored name is a new GUID plus the uploaded file's extension, so two uploads
            // with the same name cannot overwrite each other. The returned full path is the only
            // way to find the file again.
            var FullPath = Path.Combine(DestinationDirectory, $"{Guid.NewGuid()}{Path.GetExtension(FileName)}");

            using FileStream outputFileStream = File.Create(FullPath);
            // Copying starts at the stream's current position, so a stream that has already been
            // read must be rewound by the caller.
            stream.CopyTo(outputFileStream);

            return FullPath;
        }
        catch
        {
            // Whichever step fails, callers see only this message.
            throw new Exception("Error creating an excel file from stream");
        }
    }

    /// <summary>
    /// Candidate formats are tried in this order with the invariant culture, and the first format
    /// that parses every value is kept. A value whose first two parts are both 12 or less parses
    /// under both MM/dd/yyyy and dd/MM/yyyy, so the earlier MM/dd/yyyy wins.
    /// </summary>
    public static string[] DateTimeFormats = 
    {
        "MM/dd/yyyy",
        "dd/MM/yyyy",
        "yyyy-MM-dd",
        "yyyyMMdd",
        "yyyy-MM-ddTHH:mm:ss",
        "yyyy-MM-ddTHH:mm:ss.fff",
        "dd MMM yyyy",
        "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
        "MM/dd/yyyy hh:mm tt",
        "dd/MM/yyyy HH:mm",
        "MMMM dd, yyyy",
        "ddd, MMM dd, yyyy",
        "yyyy-MM-ddTHH:mm:ssZ",
        "yyyy-MM-dd HH:mm:ss",
        "MMM dd, yyyy h:mm:ss tt",
        "dddd, dd MMMM yyyy",
        "M/d/yyyy",
        "d/M/yyyy",
        "yyyy.MM.dd HH:mm:ss",
        "MM-dd-yyyy HH:mm",
        "yyyy/MM/dd HH:mm:ss",
        "M/d/yyyy h:mm:ss tt",
        "M/dd/yyyy h:mm:ss tt",
        "MM/d/yyyy h:mm:ss tt",
        "M/d/yyyy hh:mm:ss tt",
        "M/d/yyyy H:mm:ss",
        "M/d/yyyy HH:mm:ss",
        "MM/dd/yyyy HH:mm:ss",
        "MM/dd/yyyy hh:mm:ss tt",
        "dd/MM/yyyy hh:mm:ss tt",
        "yyyy-MM-dd hh:mm:ss tt",
        "yyyy/MM/dd hh:mm:ss tt",
        "MMM dd, yyyy HH:mm:ss",
        "dddd, dd MMMM yyyy HH:mm:ss",
        "dddd, dd MMMM yyyy hh:mm:ss tt",
    };



    /// <summary>
    /// Row 1 is the header and data starts at row 2. FileId holds only the stored file name, not
    /// its folder.
    /// </summary>
    public static StreamFilePreviewDto GetExcelPreviewFromPath(string FilePath, int NumberOfPreviewRows = 5)
    {
        StreamFilePreviewDto model = new StreamFilePreviewDto()
        {
            FileId = Path.GetFileName(FilePath),
            Header = new List<TableColumnsDto>(),
            PreviewData = new List<List<string>>(),
        };

        using var workbook = new XLWorkbook(FilePath);
        workbook.Unprotect();

        var sheet = workbook.Worksheets.First();

        // LastRowUsed returns null on an empty sheet, and that case is reported as a missing
        // header.
        var lastRow = sheet.LastRowUsed()?.RowNumber() ?? throw new Exception("Excel first sheet must have a header row");
        var lastCol = sheet.LastColumnUsed().ColumnNumber();

        for (int col = 1; col <= lastCol; col++)
        {
            try
            {
                // A header cell "Order Date (UTC)" becomes "Order_Date_UTC": spaces turn into
                // underscores, then every other non-word character is removed.
                model.Header.Add(new TableColumnsDto()
                {
                    ColumnName = Regex.Replace(sheet.Cell(1, col).GetString().Replace(" ", "_"), @"[^\w]+", ""),
                    IncludeColumn = true,
                });
            }
            catch
            {
                throw new Exception($"Excel header Cell at row {1} and column {col} must have a valid name");
            }
        }

        List<List<TableColumnsDto>> ListOfRows = new List<List<TableColumnsDto>>();
        // With the default of 5, rows 2 through 6 are read, or fewer if the sheet is shorter. A
        // sheet that has only a header gives no preview rows.
        for (int row = 2; row <= Math.Min(NumberOfPreviewRows + 1, lastRow); row++)
        {
            var RowCellsModel = new List<TableColumnsDto>();
            for (int col = 1; col <= lastCol; col++)
            {
                var Cell = sheet.Cell(row, col);
                // GetCellType throws on Boolean, error or time cells, and that exception leaves
                // this method uncaught.
                RowCellsModel.Add(new TableColumnsDto() { ColumnName = Cell.GetString(), ColumnType = GetCellType(Cell) });
            }
            ListOfRows.Add(RowCellsModel);
        }

        // Transposes the preview rows so each header column can judge its own cells.
        for (int i = 0; i < model.Header.Count; i++)
        {
            var columns = new List<TableColumnsDto>();

            for (int j = 0; j < ListOfRows.Count; j++)
            {
                columns.Add(ListOfRows[j][i]);
            }

            // A column keeps a type only when all its preview cells share it. A column that is all
            // blank becomes text. A mix such as number, number, blank becomes text. With no
            // preview rows the group count is 0, which also gives text.
            if(columns.GroupBy(x => x.ColumnType).Count() == 1)
            {
                model.Header[i].ColumnType = columns[0].ColumnType == ColumnTypeEnumDto.Empty ? ColumnTypeEnumDto.StringType : columns[0].ColumnType;
            }
            else
            {
                model.Header[i].ColumnType = ColumnTypeEnumDto.StringType;
            }
        }

        // The preview holds cell text row by row; the inferred types stay on the header.
        model.PreviewData = ListOfRows.Select(x => x.Select(a => a.ColumnName).ToList()).ToList();

        return model;
    }

    /// <summary>
    /// Repeats the header and type inference over rows 2 to 6. Each caller column that is included,
    /// marked DateTimeType, but not detected as a native date is then treated as text to be parsed,
    /// and its chosen format is stored on the caller's Columns entry. If no format fits, an
    /// exception names the column.
    /// </summary>
    public static void CheckColumnConvertedFromStringToDate(IXLWorksheet sheet, List<TableColumnsDto> Columns)
    {

        StreamFilePreviewDto model = new StreamFilePreviewDto()
        {
            Header = new List<TableColumnsDto>(),
            PreviewData = new List<List<string>>(),
        };

        var lastRow = sheet.LastRowUsed().RowNumber();
        var lastCol = sheet.LastColumnUsed().ColumnNumber();

        for (int col = 1; col <= lastCol; col++)
        {
            try
            {
                var columnName = Regex.Replace(sheet.Cell(1, col).GetString().Replace(" ", "_"), @"[^\w]+", "");

                model.Header.Add(new TableColumnsDto()
                {
                    ColumnName = columnName,
                    IncludeColumn = Columns.Find(x => x.ColumnName.Equals(columnName)).IncludeColumn,
                });
            }
            catch
            {
                throw new Exception($"Excel header Cell at row {1} and column {col} must have a valid name");
            }
        }

        List<List<TableColumnsDto>> ListOfRows = new List<List<TableColumnsDto>>();
        for (int row = 2; row <= Math.Min(6, lastRow); row++)
        {
            var RowCellsModel = new List<TableColumnsDto>();
            for (int col = 1; col <= lastCol; col++)
            {
                var Cell = sheet.Cell(row, col);
                RowCellsModel.Add(new TableColumnsDto() { ColumnName = Cell.GetString(), ColumnType = GetCellType(Cell) });
            }
            ListOfRows.Add(RowCellsModel);
        }

        for (int i = 0; i < model.Header.Count; i++)
        {
            var columns = new List<TableColumnsDto>();

            for (int j = 0; j < ListOfRows.Count; j++)
            {
                columns.Add(ListOfRows[j][i]);
            }

            if (columns.GroupBy(x => x.ColumnType).Count() == 1)
            {
                model.Header[i].ColumnType = columns[0].ColumnType == ColumnTypeEnumDto.Empty ? ColumnTypeEnumDto.StringType : columns[0].ColumnType;
            }
            else
            {
                model.Header[i].ColumnType = ColumnTypeEnumDto.StringType;
            }
        }

        // A candidate is a column the caller wants as a date while the sheet holds non-date cells,
        // or a mix, in it.
        var potientialTimeColumns = Columns.Where(x => x.ColumnType == ColumnTypeEnumDto.DateTimeType && x.IncludeColumn && model.Header.Any(y => y.ColumnName.Equals(x.ColumnName) && y.ColumnType != ColumnTypeEnumDto.DateTimeType)) ?? Array.Empty<TableColumnsDto>();

        if (!potientialTimeColumns.Any())
        {
            return;
        }
        else
        {
            var columnToIndex = new Dictionary<TableColumnsDto, IEnumerable<string>>();

            // The position in Columns is used as an index into the sheet's cell rows, so this
            // relies on Columns being in the same order as the sheet's columns.
            foreach (var candidate in potientialTimeColumns)
            {
                // Find the index of the candidate column in the header.
                int colIndex = Columns.IndexOf(candidate);

                // Create an enumerable of columns in the preview data for this index.
                var previewColumns = ListOfRows.Select(x => x[colIndex]);

                // The first pass uses only the preview rows and skips blank cells. If every
                // preview cell is blank, All is true and every format passes.
                var tempFormats = DateTimeFormats.Where(format =>
                    previewColumns.Where(x => !string.IsNullOrEmpty(x.ColumnName)) // Exclude the empty values
                    .All(x => DateTime.TryParseExact(x.ColumnName, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _))) ?? Array.Empty<string>();

                if (!tempFormats.Any())
                {
                    throw new Exception(candidate.ColumnName + " must have a valid date format");
                }
                else
                {
                    columnToIndex.Add(candidate, tempFormats);
                }
            }

            List<List<TableColumnsDto>> ListOfRowsPreview = new List<List<TableColumnsDto>>();

            // These are 0-based positions in Columns; adding 1 at the cell lookup gives the
            // sheet's 1-based column number.
            var listOfColumnIndex = columnToIndex.Select(x => Columns.IndexOf(x.Key));

            // The second pass reads every data row, but only the candidate columns, in the order
            // of columnToIndex.
            for (int row = 2; row <= lastRow; row++)
            {
                var RowCellsModel = new List<TableColumnsDto>();

                foreach (var item in listOfColumnIndex)
                {
                    var Cell = sheet.Cell(row, item + 1);
                    RowCellsModel.Add(new TableColumnsDto() { ColumnName = Cell.GetString(), ColumnType = GetCellType(Cell) });
                }
                ListOfRowsPreview.Add(RowCellsModel);
            }

            foreach (var candidate in columnToIndex)
            {
                // Each row stores one cell per candidate in the same enumeration order of
                // columnToIndex, so the candidate's position here selects its own cell.
                int colIndex = columnToIndex.Select(x =>x.Key).ToList().IndexOf(candidate.Key);

                var previewColumns = ListOfRowsPreview.Select(x => x[colIndex]);

                // Formats are checked again against the full column, and the first format that
                // still parses every non-blank cell is stored.
                var validTimeFormats = DateTimeFormats.Where(format =>
                    previewColumns.Where(x => !string.IsNullOrEmpty(x.ColumnName)) // Exclude the empty values
                    .All(x => DateTime.TryParseExact(x.ColumnName, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _))) ?? Array.Empty<string>();

                if (!validTimeFormats.Any())
                {
                    throw new Exception(candidate.Key.ColumnName + " must have only one valid date format");
                }
                
                // Writes into the caller's list; this stored format is what GetDateTimeUsingFormat
                // reads later.
                Columns.Find(x => x.ColumnName.Equals(candidate.Key.ColumnName)).DateTimeFormat = validTimeFormats.First();
            }

            
        }  
    }

    /// <summary>
    /// With no stored format, the cell must hold a native Excel date. Otherwise its text is parsed
    /// exactly with the stored format, so a yyyyMMdd value comes out as month/day/year with time
    /// 00:00:00. Either way the output is "MM/dd/yyyy HH:mm:ss" in the invariant culture.
    /// </summary>
    public static string GetDateTimeUsingFormat(XLCellValue cellValue, TableColumnsDto Column)
    {
        if (string.IsNullOrWhiteSpace(Column.DateTimeFormat))
        {
            return cellValue.GetDateTime().ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
        else
            return DateTime.ParseExact(cellValue.ToString(), Column.DateTimeFormat, System.Globalization.CultureInfo.InvariantCulture).ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Only text, number, date-time and blank cells are mapped. Any other cell type throws
    /// NotSupportedException.
    /// </summary>
    public static ColumnTypeEnumDto GetCellType(IXLCell cell)
    {
        return cell.DataType switch
        {
            XLDataType.Text => ColumnTypeEnumDto.StringType,
            XLDataType.Number => ColumnTypeEnumDto.NumericType,
            XLDataType.DateTime => ColumnTypeEnumDto.DateTimeType,
            XLDataType.Blank => ColumnTypeEnumDto.Empty,
            _ => throw new NotSupportedException($"Unsupported cell type {cell.DataType}")
        };
    }
}
