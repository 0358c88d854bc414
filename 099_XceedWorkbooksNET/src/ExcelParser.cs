/*
 * Builds a tree of nodes from a tokenized formula and evaluates it against a worksheet. The
 * constructor only tokenizes; the tree is built on the first Evaluate and rebuilt by
 * UpdateFormula. Tree building splits a token list recursively at the token chosen by
 * GetLastOperator and peels outer parentheses. The sign and percent marks of peeled parentheses
 * are held in two instance fields until the next node is created. Each node evaluates its children
 * first and applies an operator cell by cell when either side is a 2D array. Function names are
 * looked up in a static table filled once by the static constructor, and each node then applies
 * negation and percent to its result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  internal class ExcelParser
  {
    /// <summary>
    /// One node of the formula tree. A leaf holds a literal, a reference or an array token; an
    /// operator node uses Left and Right; a function node uses FunctionArgs. Worksheet resolves
    /// unqualified references and reaches other sheets through its workbook.
    /// </summary>
    internal class AbstractSyntaxNode
    {
      /// <summary>
      /// Sign taken from peeled parentheses through FillNodeWithModifiers. Evaluate ORs it with
      /// Token.IsNegative, so either one negates the result, but only once.
      /// </summary>
      internal bool IsNegative;
      /// <summary>
      /// Percent marks taken from closing parentheses. Evaluate uses the larger of this and
      /// Token.PercentCount, not their sum.
      /// </summary>
      internal int PercentCount;
      internal AbstractSyntaxNode(Token token, string expression = "", Worksheet worksheet = null)
      {
        Token = token;
        Expression = expression;
        Worksheet = worksheet;
      }
      internal Token Token { get; }
      /// <summary>
      /// Text of the whole token list this node was built from. Array nodes parse this text again
      /// in GetArrayFromBraces.
      /// </summary>
      internal string Expression { get; set; } = string.Empty;
      internal Worksheet Worksheet { get; }
      internal AbstractSyntaxNode Left { get; set; }
      internal AbstractSyntaxNode Right { get; set; }
      internal List<AbstractSyntaxNode> FunctionArgs { get; set; }
      /// <summary>
      /// Debug text showing the left child's expression, this token and the right child's
      /// expression. Deeper nodes appear only through their Expression strings.
      /// </summary>
      public override string ToString()
      {
        string str = "";
        if (Left != null)
        {
          str = str + Left.Expression + "  [: Left]  THIS[   ";
        }
        str += Token.Value.ToString();
        if (Right != null)
        {
          str = str + "   ]  [Right :]  " + Right.Expression;
        }
        return str;
      }

      /// <summary>
      /// Literals return their token value, references read the worksheet, and operators and
      /// functions recurse into their children. Negation runs before percent: 50 marked negative
      /// with one percent gives -50, then -0.5.
      /// </summary>
      internal object Evaluate()
      {
        object value = null;
        switch (Token.Type)
        {
          case TokenType.Number:
          case TokenType.String:
          case TokenType.DateTime:
          case TokenType.Boolean:
            value = Token.Value;
            break;
          case TokenType.CellReference:
            value = GetValueFromCellRef();
            break;
          case TokenType.RangeReference:
            value = Get2DArrayValuesFromRange(Token.Value.ToString());
            break;
          case TokenType.Operator:
            value = EvaluateOperator();
            break;
          case TokenType.Function:
            value = EvaluateFunction();
            break;
          case TokenType.OpenCurlyBrace:
            value = GetArrayFromBraces(Expression);
            break;
          default:
            throw new InvalidDataException("Invalid token type: " + Token.Type.ToString());

        }

        if (Token.IsNegative || IsNegative)
          value = TransformToNegative(value);
        if (PercentCount > 0 || Token.PercentCount > 0)
          value = TransformToPercent(value);

        return value;
      }

      /// <summary>
      /// Handles a single brace group. The text between the first '{' and the next '}' is split on
      /// ';' into rows and on ',' into columns, so {1,2;3,4} gives a 2x2 array. The column count is
      /// taken from the first row.
      /// </summary>
      private object[,] GetSimpleArrayFromBraces(string expression)
      {
        var rows = expression.Split(new[] { '{', '}' })[1].Split(new[] { ';' });
        var result = new object[rows.Length, rows[0].Split(new[] { ',' }).Length];
        for (int row = 0; row < rows.Length; row++)
        {
          var columns = rows[row].Split(new[] { ',' });
          for (int col = 0; col < columns.Length; col++)
          {
            try
            {
              // Each cell is tried as an invariant-culture double. Text that fails to parse is
              // kept as a string with its surrounding double quotes removed.
              result[row, col] = Convert.ToDouble(columns[col], CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
              result[row, col] = columns[col].Trim(new[] { '"' });
            }
          }
        }
        return result;
      }

      /// <summary>
      /// Collects the text of every innermost brace pair and checks that the braces balance. One
      /// non-empty group goes to GetSimpleArrayFromBraces. With more groups, as in {{1,2},{3,4}},
      /// the items are "1,2" and "3,4", and each becomes a row split on ','.
      /// </summary>
      private object[,] GetArrayFromBraces(string input)
      {
        List<string> outter = new List<string>();
        int first = 0;
        int count = 0;
        for (int i = 0; i < input.Length; i++)
        {
          if (input[i] == '{')
          {
            first = i + 1;
            count++;
          }
          else if (input[i] == '}')
          {
            // This is the text since the last brace of either kind. For an outer '}' that follows
            // an inner one it is empty or only a separator; empty items are dropped below.
            string item = input.Substring(first, i - first).Trim();
            first = i + 1;
            count--;
            if (item.Length > 0)
            {
              outter.Add(item);
            }
          }
          if (count < 0)
            throw new InvalidDataException($"Close Curly bracket has not been previously opened :{input}");
        }
        if (count > 0)
          throw new InvalidDataException($"Open Curly bracket has not been properly closed : {input}");

        // A single group still keeps its ';' row separators, so {1,2;3,4} becomes two rows here.
        if (outter.Count == 1)
          return GetSimpleArrayFromBraces(input);

        var rows = new List<List<string>>();
        foreach (var r in outter)
        {
          // Empty entries are removed, so {1,,2} gives a row of two elements.
          var row = r.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).ToList();
          rows.Add(row);
        }
        // Every row must match the first row's length; a ragged array throws instead of being
        // padded.
        int columnCount = rows[0].Count;
        if (rows.Any(r => r.Count != columnCount))
        {
          throw new ArgumentException("All rows must have the same number of elements.");
        }
        var result = new object[rows.Count, columnCount];
        for (int row = 0; row < rows.Count; row++)
        {
          for (int col = 0; col < columnCount; col++)
          {
            try
            {
              result[row, col] = Convert.ToDouble(rows[row][col], CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
              result[row, col] = rows[row][col].Trim(new[] { '"' });
            }
          }
        }

        return result;
      }


      /// <summary>
      /// A one-cell range returns that cell's value rather than an array, so operators treat it as
      /// a scalar. A larger range returns its cells in worksheet order. A range from row id 1 to 3
      /// and column id 0 to 1 gives a 3x2 array, with values[0,0] taken from the starting cell.
      /// </summary>
      private object Get2DArrayValuesFromRange(string rangeName)
      {
        GetArrayInfos(rangeName, out Worksheet worksheet, out CellRange cellRange);
        if (cellRange.Elements.Count == 1)
          return cellRange.Elements.FirstOrDefault()?.Value;

        var values = new object[cellRange.EndingElement.RowId - cellRange.StartingElement.RowId + 1, cellRange.EndingElement.ColumnId - cellRange.StartingElement.ColumnId + 1];
        for (int rowId = 0; rowId < cellRange.EndingElement.RowId - cellRange.StartingElement.RowId + 1; rowId++)
        {
          for (int columnId = 0; columnId < cellRange.EndingElement.ColumnId - cellRange.StartingElement.ColumnId + 1; columnId++)
          {
            // Absent cells read as null through the null-conditional.
            values[rowId, columnId] = worksheet.Cells[cellRange.StartingElement.RowId + rowId, cellRange.StartingElement.ColumnId + columnId]?.Value;
          }
        }
        return values;
      }

      /// <summary>
      /// Strips the '$' absolute markers and splits "Sheet!A1:B2" into a sheet name and two
      /// corners. Without '!', the node's own worksheet is used. Exactly two corners are required,
      /// so "A1" or "A1:B2:C3" throws.
      /// </summary>
      private void GetArrayInfos(string rangeName, out Worksheet worksheet, out CellRange cellRange)
      {
        rangeName = rangeName.Replace("$", "");
        string[] parts = rangeName.Split('!');
        if (parts.Length > 2)
        {
          throw new InvalidDataException("Invalid range reference: " + rangeName);
        }

        int partIndex = parts.Length == 2 ? 1 : 0;
        string[] rangeParts = parts[partIndex].Split(':');
        if (rangeParts.Length != 2)
        {
          throw new InvalidDataException("Invalid range reference: " + rangeName);
        }
        // With a sheet prefix, the sheet is looked up by name in the workbook of the node's
        // worksheet.
        worksheet = partIndex == 0 ? Worksheet : Worksheet.Workbook.Worksheets[parts[0]];
        cellRange = worksheet.Cells[rangeParts[0], rangeParts[1]];
      }

      /// <summary>
      /// Numbers and booleans become negated doubles, so true becomes -1; strings and null are
      /// returned unchanged. Arrays are negated cell by cell in place, and that same array object
      /// is returned.
      /// </summary>
      private object TransformToNegative(object value)
      {

        if (value is double || value is int || value is bool)
          return -Convert.ToDouble(value);

        if (value is object[,] results)
          for (int x = 0; x < results.GetLength(0); x++)
            for (int y = 0; y < results.GetLength(1); y++)
              if (results[x, y] is double || results[x, y] is int || results[x, y] is bool)
                results[x, y] = -Convert.ToDouble(results[x, y]);

        return value;
      }
      /// <summary>
      /// Divides by 100 once for each percent mark, using the larger of the node and token counts.
      /// For example, 5 with two marks gives 5/100/100 = 0.0005. Non-numeric values pass through
      /// unchanged, and arrays are changed cell by cell in place.
      /// </summary>
      private object TransformToPercent(object temp)
      {
        int max = Math.Max(PercentCount, Token.PercentCount);

        if (temp is double || temp is int || temp is bool)
        {
          for (int i = 0; i < max; i++)
            temp = Convert.ToDouble(temp) / 100;
          return temp;
        }
        if (temp is object[,] results)
        {
          for (int x = 0; x < results.GetLength(0); x++)
            for (int y = 0; y < results.GetLength(1); y++)
              if (results[x, y] is double || results[x, y] is int || results[x, y] is bool)
                for (int i = 0; i < max; i++)
                  results[x, y] = Convert.ToDouble(results[x, y]) / 100;
        }
        return temp;
      }
      /// <summary>
      /// Resolves a reference in three forms: a structured Table[Column] reference, a
      /// sheet-qualified "Sheet!A1", or a plain "A1" on this node's worksheet. A failed table
      /// lookup falls through to the other two forms. A failed qualified lookup throws, while a
      /// failed plain lookup returns null.
      /// </summary>
      private object GetValueFromCellRef()
      {
        string cellRef = Token.Value.ToString();
        if (cellRef.Contains('['))
        {
          // start is one past '[' and end must come after it, so "T[]" is not read as a table
          // column.
          int start = cellRef.IndexOf('[') + 1;
          int end = cellRef.IndexOf(']', start);
          if (start > 0 && end > start)
          {
            // The table name is the text before the first '['; the column name is the text between
            // the brackets.
            string tableName = cellRef.Substring(0, start - 1);
            string columnName = cellRef.Substring(start, end - start);
            try
            {
              var table = Worksheet.Tables[tableName];
              var tableColumn = table.Columns[columnName];
              // A table column reference such as Table[Col] gives a one-column object[,] of the
              // column's data cells, without the header and total rows, so the operators treat it
              // like a range.
              int firstRowId = tableColumn.StartCell.RowId + 1;
              // For example, a column whose header is at row id 1 and last cell at row id 10, with
              // a total row shown, gives 10 - 1 - 2 + 1 = 8 data rows.
              var columnArray = new object[tableColumn.EndCell.RowId - (table.ShowTotalRow ? 1 : 0) - firstRowId + 1, 1];
              // columnArray.Length equals the row count here because the array has a single
              // column.
              for (int i = 0; i < columnArray.Length; i++)
                columnArray[i, 0] = Worksheet.Cells[firstRowId + i, tableColumn.StartCell.ColumnId].Value;
              return columnArray;
            }
            catch (Exception)
            {
              //If for any reason the table column isn't found in this worksheet, we just consider this reference as an invalid cell ref
              //We then skip to the next steps
            }
            
          }
        }
        // The '$' markers are removed before lookup and do not change which cell is read.
        cellRef = cellRef.Replace("$", "");
        if (cellRef.Contains('!'))
        {
          // The sheet name is the text before the first '!', and the cell address is the text
          // after it.
          string[] parts = cellRef.Split('!');
          try
          {
            return Worksheet.Workbook.Worksheets[parts[0]].Cells[parts[1]].Value;
          }
          catch (Exception)
          {
            throw new InvalidDataException("Invalid cell reference: " + cellRef);
          }
        }
        else
        {
          try
          {
            return Worksheet.Cells[cellRef].Value;
          }
          catch (Exception)
          {
            return null;
          }
        }
      }

      /// <summary>
      /// Looks up the handler by name and evaluates each non-null argument node in order. The
      /// values are passed to the handler as a list. An empty argument slot produces a null node,
      /// which is dropped here, so later arguments shift left.
      /// </summary>
      private object EvaluateFunction()
      {
        var function = GetRegisteredFormulaFunction(Token.Value.ToString());
        var args = FunctionArgs
            .Where(arg => arg != null)
            .Select(arg => arg?.Evaluate())
            .ToList();
        return function(args);
      }

      /// <summary>
      /// Names are stored and looked up in lower case, so "sum" and "SUM" find the same handler. An
      /// unknown name throws InvalidDataException.
      /// </summary>
      private FormulaFunction GetRegisteredFormulaFunction(string formulaFunctionName)
      {
        if (m_registeredFunctions.TryGetValue(formulaFunctionName.ToLower(), out FormulaFunction formulaFunction))
        {
          return formulaFunction;
        }

        throw new InvalidDataException("Formula function " + formulaFunctionName + " is not supported.");
      }

      /// <summary>
      /// Both children are evaluated first. The call then dispatches by shape: two scalars, two
      /// arrays, or an array with a scalar on either side. Two nulls go to GetOperationValue, but
      /// an array paired with null reaches the final throw.
      /// </summary>
      private object EvaluateOperator()
      {

        var leftValue = Left?.Evaluate();
        var rightValue = Right?.Evaluate();

        if (!(leftValue is object[,]) && !(rightValue is object[,]))
          return GetOperationValue(leftValue, rightValue);

        if (leftValue is object[,] && rightValue is object[,])
          return TwoRangeOperations((object[,])leftValue, (object[,])rightValue);

        // arrayIsLeft keeps the operand order for operators whose order matters, such as Minus and
        // Divide.
        if (leftValue is object[,] input1 && rightValue != null)
        {
          return OneRangeOperations(rightValue, input1, true);
        }

        if (leftValue != null && rightValue is object[,] input11)
          return OneRangeOperations(leftValue, input11, false);

        throw new InvalidDataException("Invalid operation: " + Left.Token.Value.ToString() + " " + Token.Value.ToString() + " " + Right.Token.Value.ToString());
      }


      private object TwoRangeOperations(object[,] left2DArray, object[,] right2DArray)
      {
        int leftRow = left2DArray.GetLength(0);
        int leftCol = left2DArray.GetLength(1);
        int rightRow = right2DArray.GetLength(0);
        int rightCol = right2DArray.GetLength(1);

        int resultRow = Math.Max(leftRow, rightRow);
        int resultCol = Math.Max(leftCol, rightCol);

        var result = new object[resultRow, resultCol];

        for (int i = 0; i < result.GetLength(0); i++)
        {
          for (int j = 0; j < result.GetLength(1); j++)
          {
            int leftRowIndex = leftRow == 1 ? 0 : i;
            int leftColIndex = leftCol == 1 ? 0 : j;
            int rightRowIndex = rightRow == 1 ? 0 : i;
            int rightColIndex = rightCol == 1 ? 0 : j;

            var leftValue = (leftRowIndex < leftRow && leftColIndex < leftCol) ? left2DArray[leftRowIndex, leftColIndex] : null;
            var rightValue = (rightRowIndex < rightRow && rightColIndex < rightCol) ? right2DArray[rightRowIndex, rightColIndex] : null;
            result[i, j] = GetOperationValue(leftValue, rightValue);
          }
        }
        return result;
      }

      /// <summary>
      /// Applies the operator between the scalar and each cell, giving a new array the same size as
      /// the input.
      /// </summary>
      private object OneRangeOperations(object value, object[,] array, bool arrayIsLeft)
      {
        int row = array.GetLength(0);
        int column = array.GetLength(1);
        var result = new object[row, column];
        for (int i = 0; i < row; i++)
        {
          for (int j = 0; j < column; j++)
          {
            if (arrayIsLeft)
              result[i, j] = GetOperationValue(array[i, j], value);
            else
              result[i, j] = GetOperationValue(value, array[i, j]);
          }
        }
        return result;
      }

      private object GetOperationValue(object leftValue, object rightValue)
      {
        switch (Token.OperatorType)
        {
          case OperatorType.Plus:
            return Convert.ToDouble(leftValue) + Convert.ToDouble(rightValue);

          case OperatorType.Minus:
            return Convert.ToDouble(leftValue) - Convert.ToDouble(rightValue);

          case OperatorType.Multiply:
            return Convert.ToDouble(leftValue) * Convert.ToDouble(rightValue);

          case OperatorType.Divide:
            // Dividing by zero yields infinity or NaN, as double division does; it does not throw.
            return Convert.ToDouble(leftValue) / Convert.ToDouble(rightValue);

          case OperatorType.Power:
            return Math.Pow(Convert.ToDouble(leftValue), Convert.ToDouble(rightValue));

          case OperatorType.Equal:
            // Two numbers are compared as doubles, so the double 1 and the int 1 are equal. Other
            // values use object.Equals.
            if ((leftValue is double || leftValue is int) && (rightValue is double || rightValue is int))
              return Convert.ToDouble(leftValue) == Convert.ToDouble(rightValue);
            return object.Equals(leftValue, rightValue);

          case OperatorType.NotEqual:
            if ((leftValue is double || leftValue is int) && (rightValue is double || rightValue is int))
              return Convert.ToDouble(leftValue) != Convert.ToDouble(rightValue);
            return !object.Equals(leftValue, rightValue);

          case OperatorType.GreaterThan:
            return Convert.ToDouble(leftValue) > Convert.ToDouble(rightValue);

          case OperatorType.GreaterThanOrEqual:
            return Convert.ToDouble(leftValue) >= Convert.ToDouble(rightValue);

          case OperatorType.LessThan:
            return Convert.ToDouble(leftValue) < Convert.ToDouble(rightValue);

          case OperatorType.LessThanOrEqual:
            return Convert.ToDouble(leftValue) <= Convert.ToDouble(rightValue);

          case OperatorType.Concatenate:
            // Null on either side concatenates as an empty string.
            return (leftValue?.ToString() ?? "") + (rightValue?.ToString() ?? "");

          default:
            throw new InvalidDataException("Invalid operator type: " + Token.OperatorType.ToString());
        }
      }

    }

    #region RegisteredFunctions
    /// <summary>
    /// Name-to-handler table shared by every parser. It is keyed by lower-cased name and filled
    /// once by the static constructor.
    /// </summary>
    private static readonly Dictionary<string, FormulaFunction> m_registeredFunctions = new Dictionary<string, FormulaFunction>();
    /// <summary>
    /// Rejects an empty name or a null handler, then stores the handler under the lower-cased name.
    /// </summary>
    private static void RegisterFunction(string formulaFunctionName, FormulaFunction formulaFunction)
    {
      if (string.IsNullOrEmpty(formulaFunctionName))
      {
        throw new InvalidDataException("Can't register a formula function with an empty name.");
      }

      if (formulaFunction == null)
      {
        throw new ArgumentNullException("Can't register a formula function with a null formula function.");
      }

      if (m_registeredFunctions.TryGetValue(formulaFunctionName, out FormulaFunction temp))
      {
        throw new InvalidDataException("Formula function with name " + formulaFunctionName + " is already registered.");
      }

      m_registeredFunctions.Add(formulaFunctionName.ToLower(), formulaFunction);
    }

    // ----- Static Private constructor -----
    static ExcelParser()
    {
      // Runs once, before ExcelParser is first used, so every formula sees the same fixed set of
      // functions. A name not registered here makes evaluation throw.
      RegisterFunction("ABS", MathTrig.Abs);
      RegisterFunction("ACOS", MathTrig.Acos);
      RegisterFunction("ASIN", MathTrig.Asin);
      RegisterFunction("ATAN", MathTrig.Atan);
      RegisterFunction("COS", MathTrig.Cos);
      RegisterFunction("COSH", MathTrig.CosH);
      RegisterFunction("SIN", MathTrig.Sin);
      RegisterFunction("TAN", MathTrig.Tan);
      RegisterFunction("TANH", MathTrig.TanH);
      RegisterFunction("DEGREES", MathTrig.Degrees);
      RegisterFunction("CEILING", MathTrig.Ceiling);
      RegisterFunction("FLOOR", MathTrig.Floor);
      RegisterFunction("EVEN", MathTrig.Even);
      RegisterFunction("ODD", MathTrig.Odd);
      RegisterFunction("EXP", MathTrig.Exp);
      RegisterFunction("LN", MathTrig.Ln);
      RegisterFunction("LOG", MathTrig.Log);
      RegisterFunction("LOG10", MathTrig.Log10);
      RegisterFunction("MOD", MathTrig.Mod);
      RegisterFunction("PI", MathTrig.Pi);
      RegisterFunction("POWER", MathTrig.Power);
      RegisterFunction("PRODUCT", MathTrig.Product);
      RegisterFunction("QUOTIENT", MathTrig.Quotient);
      RegisterFunction("RADIANS", MathTrig.Radians);
      RegisterFunction("RAND", MathTrig.Rand);
      RegisterFunction("ROUND", MathTrig.Round);
      RegisterFunction("ROUNDDOWN", MathTrig.RoundDown);
      RegisterFunction("ROUNDUP", MathTrig.RoundUp);
      RegisterFunction("SIGN", MathTrig.Sign);
      RegisterFunction("SQRT", MathTrig.Sqrt);
      RegisterFunction("SUM", MathTrig.Sum);
      RegisterFunction("SUBTOTAL", MathTrig.SubTotal);
      RegisterFunction("TRUNC", MathTrig.Trunc);
      RegisterFunction("AVERAGE", Statistical.Average);
      RegisterFunction("COUNT", Statistical.Count);
      RegisterFunction("COUNTA", Statistical.CountA);
      RegisterFunction("COUNTBLANK", Statistical.CountBlank);
      RegisterFunction("MAX", Statistical.Max);
      RegisterFunction("MEDIAN", Statistical.Median);
      RegisterFunction("MEDIANA", Statistical.MedianA);
      RegisterFunction("MIN", Statistical.Min);
      RegisterFunction("MINA", Statistical.MinA);
      RegisterFunction("MODE", Statistical.Mode);
      RegisterFunction("MODEMULT", Statistical.ModeMult);
      RegisterFunction("EFFECT", Financial.Effect);
      RegisterFunction("FV", Financial.Fv);
      RegisterFunction("FVSCHEDULE", Financial.FVSchedule);
      RegisterFunction("PMT", Financial.Pmt);
      RegisterFunction("PPMT", Financial.Ppmt);
      RegisterFunction("IPMT", Financial.Ipmt);
      RegisterFunction("NPV", Financial.Npv);
      RegisterFunction("PV", Financial.Pv);
      // Because names are lower-cased on storage and on lookup, these mixed-case entries match
      // "SLN", "sln" and so on.
      RegisterFunction("Sln", Financial.Sln);
      RegisterFunction("Syd", Financial.Syd);
      RegisterFunction("MIRR", Financial.Mirr);
    }
    #endregion

    /// <summary>
    /// Root of the tree; built on demand by Evaluate and replaced by UpdateFormula.
    /// </summary>
    private AbstractSyntaxNode m_root;
    private Tokenizer m_tokenizer;
    private Worksheet m_worksheet;
    /// <summary>
    /// Sign and percent marks of parentheses just removed by RemoveParenthesis.
    /// FillNodeWithModifiers hands them to the next node created and then resets them.
    /// </summary>
    private int m_keepPercentCount;
    private bool m_keepIsNegative;

    /// <summary>
    /// Tokenizes at construction; the tree is built later, on the first Evaluate.
    /// </summary>
    internal ExcelParser(string formula, Worksheet worksheet)
    {
      if (string.IsNullOrEmpty(formula)) { throw new ArgumentException("Formula cannot be null or empty"); }

      m_tokenizer = Tokenizer.Tokenize(formula);
      m_worksheet = worksheet;
    }

    /// <summary>
    /// The tree is built only once, but each call evaluates it again, so current cell values are
    /// read every time.
    /// </summary>
    internal object Evaluate()
    {
      if (m_root == null)
      {
        CreateSyntaxTree();
      }
      return m_root.Evaluate();
    }

    /// <summary>
    /// The tokenizer rewrites its tokens for the given column, row and info. The tree is then
    /// rebuilt right away, so the next Evaluate uses the new tokens.
    /// </summary>
    internal void UpdateFormula(int column, int row, UpdateFormulaInfo info)
    {
      m_tokenizer.UpdateFormula(column, row, info);
      CreateSyntaxTree();
    }
    private void CreateSyntaxTree()
    {
      // A copy of the token list is passed because tree building removes parenthesis and function
      // tokens from the list it receives.
      m_root = GetNodeInArithmeticExpression(m_tokenizer.Tokens.ToList());
    }

    /// <summary>
    /// Joins token values using the invariant culture, so 1.5 prints with a dot; trailing spaces
    /// are trimmed.
    /// </summary>
    internal static string TokenListToString(List<Token> tokens)
    {
      string tokensString = "";
      tokens.ForEach(token => tokensString += Convert.ToString(token.Value, CultureInfo.InvariantCulture));
      return tokensString.TrimEnd();
    }

    internal string TokenListToString()
    {
      string tokensString = "";
      m_tokenizer.Tokens.ForEach(token => tokensString += Convert.ToString(token.Value, CultureInfo.InvariantCulture));
      return tokensString.TrimEnd();
    }

    /// <summary>
    /// An empty list yields null and a single token yields a leaf. Otherwise the list is split at
    /// the token from GetLastOperator into left and right sublists. For (1+2)-3 the parentheses
    /// hide '+', so '-' becomes the root with Left built from (1+2). With no splitting token, the
    /// list must be a brace array or be wrapped in more parentheses.
    /// </summary>
    private AbstractSyntaxNode GetNodeInArithmeticExpression(List<Token> tokens)
    {
      if (tokens == null || tokens.Count == 0)
      {
        return null;
      }
      // Captured before parentheses are removed, so Expression keeps the outer pair.
      string expression = TokenListToString(tokens);
      RemoveParenthesis(tokens);
      if (tokens.Count == 1)
      {
        var leafNode = new AbstractSyntaxNode(tokens[0], expression, m_worksheet);
        FillNodeWithModifiers(leafNode);
        return leafNode;
      }
      else
      {
        // Get last operator
        Token lastOperatorToken = GetLastOperator(tokens);

        if (lastOperatorToken == null)
        {
          // A list that opens with '{' and closes with '}' becomes one array node. It is keyed by
          // the brace token, and its Expression holds the full array text.
          if (tokens.First().Type == TokenType.OpenCurlyBrace
            && tokens.Last().Type == TokenType.CloseCurlyBrace)
          {
            var arrayNode = new AbstractSyntaxNode(tokens[0], expression, m_worksheet);
            FillNodeWithModifiers(arrayNode);
            return arrayNode;
          }
          else if (tokens.FirstOrDefault(token => token.Type == TokenType.OpenParenthesis) == null)
          {
            throw new InvalidDataException("Multiple values with no operator inbetween " + TokenListToString(tokens));
          }
          // there are multiple operands without an operator
          int tokenCount = tokens.Count;
          // One more outer pair is peeled, as for ((1)), whose first pair was removed above. If
          // nothing changes, as for (1)(2), the list has adjacent operands and throws.
          RemoveParenthesis(tokens);
          if (tokens.Count == tokenCount)
          {
            throw new InvalidDataException("Multiple values with no operator inbetween " + TokenListToString(tokens));
          }
          return GetNodeInArithmeticExpression(tokens);

        }
        else
        {
          // The chosen token becomes this node. A function token is chosen only when no operator
          // sits at depth zero before it.
          AbstractSyntaxNode currentNode = new AbstractSyntaxNode(lastOperatorToken, expression, m_worksheet);
          FillNodeWithModifiers(currentNode);

          // A function node takes its operands from the rest of the list as arguments rather than
          // as Left and Right.
          if (lastOperatorToken.Type == TokenType.Function)
          {
            FillFunctionArguments(currentNode, tokens);
          }
          else
          {
            // An operator at either edge of the list leaves an empty side. That side becomes a
            // null child, which EvaluateOperator then receives as a null operand.
            currentNode.Left = GetNodeInArithmeticExpression(tokens.GetRange(0, tokens.IndexOf(lastOperatorToken)));
            currentNode.Right = GetNodeInArithmeticExpression(tokens.GetRange(tokens.IndexOf(lastOperatorToken) + 1,
                tokens.Count - tokens.IndexOf(lastOperatorToken) - 1));
          }

          return currentNode;
        }
      }
    }

    /// <summary>
    /// Called right after each node is created, so the marks of peeled parentheses attach to the
    /// outermost node built from them. They are cleared before any child is built.
    /// </summary>
    private void FillNodeWithModifiers(AbstractSyntaxNode node)
    {
      node.IsNegative = m_keepIsNegative;
      node.PercentCount = m_keepPercentCount;
      //We then reset the temporary data
      m_keepIsNegative = false;
      m_keepPercentCount = 0;

    }

    /// <summary>
    /// Strips one pair only when the first '(' closes at the very last token. For (1)+(2) the first
    /// pair closes early, so the method returns and leaves the list whole. A missing closing
    /// parenthesis throws.
    /// </summary>
    private void RemoveParenthesis(List<Token> tokens)
    {
      if (tokens.First().Type == TokenType.OpenParenthesis)
      {
        int count = 1;
        for (int i = 1; i < tokens.Count; i++)
        {
          if (tokens[i].Type == TokenType.OpenParenthesis)
          {
            count++;
          }
          else if (tokens[i].Type == TokenType.CloseParenthesis)
          {
            count--;

            if (count == 0 && i != tokens.Count - 1)
            {
              return;
            }

          }
        }

        if (count > 0)
        {
          throw new InvalidDataException("Invalid expression: No closing parenthesis found in the expression " + TokenListToString(tokens));
        }

        // We need the isNegative and Percent of the first token
        m_keepPercentCount += tokens.Last().PercentCount;
        m_keepIsNegative = m_keepIsNegative ? !tokens.First().IsNegative : tokens.First().IsNegative;

        tokens.RemoveAt(0);
        tokens.RemoveAt(tokens.Count - 1);
      }
    }

    /// <summary>
    /// Expects the list as name, '(', arguments, ')'. The closing parenthesis supplies the function
    /// node's percent marks. The arguments are split at separators found outside nested parentheses
    /// and braces. SUM(A1,MAX(B1,C1)) gives two arguments, A1 and MAX(B1,C1), because the inner
    /// comma is at depth one.
    /// </summary>
    private void FillFunctionArguments(AbstractSyntaxNode currentNode, List<Token> tokenList)
    {
      // Remove function name and open parenthesis
      tokenList.RemoveAt(0);
      tokenList.RemoveAt(0);

      // The function must be closed with a closing parenthesis
      if (tokenList.Last().Type != TokenType.CloseParenthesis)
      {
        throw new InvalidDataException("Invalid expression: No closing parenthesis found in the expression " + TokenListToString(tokenList));
      }
      int parenthesisCount = 0;
      int braceCount = 0;
      Token previousToken = null;
      // Assuming the last CloseParenthesis generates the function token percent count
      currentNode.PercentCount = tokenList.Last().PercentCount;

      currentNode.FunctionArgs = new List<AbstractSyntaxNode>();
      // Remove the closing parenthesis after assuming its percentCount 
      tokenList.RemoveAt(tokenList.Count - 1);

      // To support nested functions like IF(SUM(B4:D4),IF(E4=3,1,2)) we need to keep an open parentheses counter.
      foreach (var token in tokenList)
      {
        switch (token.Type)
        {
          case TokenType.OpenParenthesis:
            parenthesisCount++;
            break;
          case TokenType.CloseParenthesis:
            parenthesisCount--;
            break;
          case TokenType.OpenCurlyBrace:
            braceCount++;
            break;
          case TokenType.CloseCurlyBrace:
            braceCount--;
            break;
          case TokenType.ArgumentSeparator:
            if (parenthesisCount == 0 && braceCount == 0)
            {
              // Each argument runs from just after the previous top-level separator up to this
              // one. An empty slice yields a null node, which EvaluateFunction later skips.
              int stIndex = previousToken == null ? 0 : tokenList.IndexOf(previousToken) + 1;
              currentNode.FunctionArgs.Add(GetNodeInArithmeticExpression(tokenList.GetRange(stIndex, tokenList.IndexOf(token) - stIndex)));
              previousToken = token;
            }
            break;
        }
      }

      // The tokens after the last separator form the final argument, or the whole list if there is
      // no separator. An empty call such as PI() adds no argument.
      if (tokenList.Count > 0)
      {
        int stIndex = previousToken == null ? 0 : tokenList.IndexOf(previousToken) + 1;
        currentNode.FunctionArgs.Add(GetNodeInArithmeticExpression(tokenList.GetRange(stIndex, tokenList.Count - stIndex)));
      }
    }

    /// <summary>
    /// Scans left to right while tracking parenthesis depth and returns the split point for
    /// GetNodeInArithmeticExpression. A depth-zero function is taken only while nothing has been
    /// chosen yet; depth-zero operators are then compared with it. Returns null when no operator or
    /// function sits at depth zero.
    /// </summary>
    private Token GetLastOperator(List<Token> tokens)
    {
      int parethesesCounter = 0;
      Token lastOperatorToken = null;

      foreach (Token token in tokens)
      {
        switch (token.Type)
        {
          case TokenType.OpenParenthesis:
            parethesesCounter++;
            break;

          case TokenType.CloseParenthesis:
            parethesesCounter--;
            break;

          case TokenType.Operator:
            if (parethesesCounter == 0)
            {
              // Operands are compared by OperatorType alone, since token.Type is always Operator
              // here; the lowest enum value at depth zero wins, and on a tie the later token is
              // taken. The tree is split on that token, so it becomes the root and is evaluated
              // last.
              if (lastOperatorToken == null || token.Type < lastOperatorToken.Type ||
                token.OperatorType <= lastOperatorToken.OperatorType)
              {
                lastOperatorToken = token;
              }
            }
            break;
          case TokenType.Function:
            if (parethesesCounter == 0 && lastOperatorToken == null)
            {
              if (lastOperatorToken == null)
              {
                lastOperatorToken = token;
              }
            }
            break;
        }
      }
      return lastOperatorToken;
    }
  }
}
