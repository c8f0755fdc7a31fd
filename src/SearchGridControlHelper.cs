using System;

using Janus.Windows.GridEX;
using System.Windows.Forms;

namespace Velletec.Library.Grid {
    /// <summary>
    /// Internal feature of program. Do not use!
    /// </summary>
    internal class SearchGridControlHelper {
        private int _startSearchFromRow;
        private int _startSearchFromColumn;
        //Numer wiersza, w którym znaleziono tekst
        private int _previouslySelectedRow;
        //Numer kolumny w wierszu, w którym znaleziono tekst
        private int _previouslySelectedColumn;
        /// <summary>
        /// While true, the next FindNext starts from row 0, column 0. It is set back to true
        /// whenever a search ends without a match.
        /// </summary>
        private bool _firstSearch = true;

        /// <summary>
        /// Find text in grid, and select and focus.
        /// </summary>
        /// <param name="grid">Grid control to search in.</param>
        /// <param name="columnsToSearchIn">Columns, in which we must search.</param>
        /// <param name="searchText">Text to search.</param>
        public void FindNext(Grid grid, GroupedHashtable columnsToSearchIn, string searchText) {
            GridEXRow row = null;
            string tableCaption = "";
            string columnKey = "";
            int columnIndex = 0;
            int columnOrderIndex = 0;

            // Every table has a group, so the ticked columns are counted across the groups.
            int columnsCount = 0;
            foreach (GridEXTable table in grid.Tables)
                columnsCount += columnsToSearchIn[table.Caption].Count;
            //Jeśli nie wybrano żadnej kolumny do przeszukania
            if(columnsCount <= 0) {
                MessageBox.Show("Nie wybrano żadnej kolumny do przeszukania.", "Szukanie", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            //Jeśli tabela jest pusta
            if(grid.GetRows().Length == 0) {
                MessageBox.Show("Szukanie zakończone", "Szukaj", MessageBoxButtons.OK, MessageBoxIcon.Information);
                grid.ResetBackColor();
                this._firstSearch = true;
                return;
            }

            //Pierwsze szukanie, więc zacznij od początku
            if(this._firstSearch) {
                this._startSearchFromRow = 0;
                this._startSearchFromColumn = 0;
            }

            //Jeżeli w komórce w której utworzono formatowanie (do zaznaczenia poprzedniego znalezionego tekstu) korzystano wcześniej z innego formatowania
            if(grid.GetRow(this._previouslySelectedRow).Cells[this._previouslySelectedColumn].FormatStyle != null) {
                grid.GetRow(this._previouslySelectedRow).Cells[this._previouslySelectedColumn].FormatStyle.ResetBackColor();
            }

            for (int i = (this._startSearchFromRow); i < grid.RowCount; i++) {
                row = grid.GetRow(this._startSearchFromRow);

                if(row.RowType == RowType.Record) {
                    tableCaption = row.Table.Caption;
                    // Searched columns are looked up by the caption of the row's table, so each
                    // table holding record rows needs a group with that caption.
                    for (int j = (this._startSearchFromColumn); j < columnsToSearchIn[tableCaption].Count; j++) {
                        columnKey = ((ColumnToSearchInfo)columnsToSearchIn[tableCaption][j]).Key;
                        columnIndex = ((ColumnToSearchInfo)columnsToSearchIn[tableCaption][j]).Index;
                        columnOrderIndex = (row.Cells[columnKey].Column).Position;

                        //Jeśli znaleziono tekst w tej komórce
                        if(row.Cells[columnKey].Text.ToUpper().IndexOf(searchText.ToUpper()) != -1) {
                            grid.Row = this._startSearchFromRow;
                            // grid.Col takes the column's Position, not its index in the table.
                            grid.Col = columnOrderIndex;

                            //Dodaj formatowanie wiersza/komórki, aby bylo widoczne, ze zostal znaleziony tekst
                            row.Cells[columnKey].FormatStyle = new GridEXFormatStyle();
                            row.Cells[columnKey].FormatStyle.BackColor = grid.FoundCellColor;

                            //Spowoduj focus na kontrolce, aby bylo widoczne zaznaczenie
                            grid.Focus();

                            this._previouslySelectedColumn = columnIndex;
                            this._previouslySelectedRow = this._startSearchFromRow;

                            //Ustawienie pozycji szukania od momentu przerwania na znalezionej pozycji
                            if((j + 1) > columnsToSearchIn[tableCaption].Count) {
                                this._startSearchFromRow++;
                                this._startSearchFromColumn = columnIndex;
                            } else {
                                // The next call resumes after the matched column in the same row.
                                this._startSearchFromColumn = j + 1;
                            }
                            this._firstSearch = false;

                            //Tekst znaleziony
                            return;
                        }
                    }
                }

                this._startSearchFromRow++;
                this._startSearchFromColumn = 0;
            }
            //Nie znaleziono tekstu
            MessageBox.Show("Szukanie zakończone", "Szukaj", MessageBoxButtons.OK, MessageBoxIcon.Information);
            grid.ResetBackColor();
            // After the end is reached, the next call starts again from the top.
            this._firstSearch = true;
        }

        /// <summary>
        /// Execute when searching finished.
        /// </summary>
        /// <param name="grid"></param>
        public void SearchFinished(Grid grid) {
            // Without a data source or rows there is no highlighted cell to reset.
            if(grid.DataSource != null) {
                if(grid.GetRows().Length != 0) {
                    //Zaznacz wiersz/komorke, w ktorych ostatnio znaleziono szukany tekst
                    if(grid.GetRow(this._previouslySelectedRow).Cells[this._previouslySelectedColumn].FormatStyle != null) {
                        grid.GetRow(this._previouslySelectedRow).Cells[this._previouslySelectedColumn].FormatStyle.ResetBackColor();
                    }
                }
            }
        }
    }
}
