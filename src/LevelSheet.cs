/*
 * Turns the level sheet into one LevelSheetData per row, stored in rows under its level name. The
 * base constructor gets the text and name, and by the time the derived constructor body runs the
 * rows are loaded. SetColumnNames has to run before AddRow, because every column index starts at
 * -1 and only the header sets it. AddRow reads cells through those indexes and shares the row
 * count and the two order counters across all rows. A row is skipped if it is flagged for debug or
 * if reading it throws.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Level definitions keyed by level name. TM and ML levels get separate running order numbers in
/// sheet order.
/// </summary>
public class LevelSheet : SheetTarget
{
    /// <summary>
    /// Running count of TM rows. It starts at 0 and is increased before use, so the first TM row
    /// gets 1.
    /// </summary>
    private int _levelOrder;
    /// <summary>
    /// Separate running count for ML rows, kept apart from the TM count.
    /// </summary>
    private int _MLOrder;
    /// <summary>
    /// Increased at the start of AddRow, so the first row passed in is reported as 2. Rows skipped
    /// by #debug or by an error still move the count on.
    /// </summary>
    private int _rowNumber = 1;

    /// <summary>
    /// -1 means the header was not found. #type and #debug are optional and log nothing when
    /// missing; the other columns log in SetColumnNames.
    /// </summary>
    private int _levelIx = -1;
    private int _typeIx = -1;
	private int _locationsIx = -1;
    private int _chapterIx = -1;
    private int _enviroBeforeIx = -1;
    private int _enviroAfterIx = -1;
    private int _storyDocIx = -1;
    private int _gameplayDocIx = -1;
	private int _actorsIx = -1;
	private int _debugIx = -1;
	private int _themesIx = -1;
	private int _star1EasyIx = -1;
	private int _star2EasyIx = -1;
	private int _star3EasyIx = -1;
	private int _star1MediumIx = -1;
	private int _star2MediumIx = -1;
	private int _star3MediumIx = -1;
    private int _star1HardIx = -1;
	private int _star2HardIx = -1;
    private int _star3HardIx = -1;

    /// <summary>
    /// Keyed by the level name after ReduceWhiteSpaces. One entry is kept per name.
    /// </summary>
    public Dictionary<string, LevelSheetData> rows = new Dictionary<string, LevelSheetData>();

	public class LevelSheetData
	{
        /// <summary>
        /// 1-based position among rows of the same type, TM or ML. Rows of any other type keep 0.
        /// </summary>
        public int levelOrder;
        public string level;
        public string type;
		/// <summary>
		/// Split from one cell by BuildArrayOfStrings, so one cell can list several values.
		/// </summary>
		public string[] locations;
        public string chapter;
        public string enviroBefore;
        public string enviroAfter;
        public string storyDoc;
        public string gameplayDoc;
		public string[] actors;
		public string[] themes;
		public string star1Easy;
		public string star2Easy;
		public string star3Easy;
		public string star1Medium;
		public string star2Medium;
		public string star3Medium;
		public string star1Hard;
		public string star2Hard;
		public string star3Hard;

		/// <summary>
		/// Built lazily and cached. It is indexed [star-1, difficulty] with easy=0, medium=1 and
		/// hard=2, and it is not rebuilt if the fields change later.
		/// </summary>
		string[,] _star = null;
        public string[,] star
        {
            get
            {
                if (_star == null)
                {
                    // For example, star[1, 2] returns star2Hard and star[0, 0] returns star1Easy.
                    _star = new string[3, 3];
					_star[0, 0] = star1Easy;
					_star[0, 1] = star1Medium;
					_star[0, 2] = star1Hard;
					_star[1, 0] = star2Easy;
					_star[1, 1] = star2Medium;
					_star[1, 2] = star2Hard;
					_star[2, 0] = star3Easy;
					_star[2, 1] = star3Medium;
					_star[2, 2] = star3Hard;
                }
                return _star;
            }
        }
	}

    /// <summary>
    /// name is passed to the base constructor and is also used in the error logged for an empty
    /// result.
    /// </summary>
    public LevelSheet(string text, string name) : base(text, name)
    {
        // The base constructor has already loaded every row by this point, so an empty result
        // means nothing usable was read.
        if(rows.Count == 0)
        {
            LogSheetError("Unable to read data from document", name);
        }
    }

    /// <summary>
    /// Headers must match exactly, with no trimming and case-sensitive. If a header appears twice,
    /// the later index overwrites the earlier one, and unknown headers are ignored.
    /// </summary>
    public override void SetColumnNames(IList<object> columnNames)
    {
        for (int i = 0; i < columnNames.Count; i++)
        {
            switch (columnNames[i].ToString())
            {
                case "#level":
                    _levelIx = i; break;
                case "#type":
                    _typeIx = i; break;
                case "#locations":
                    _locationsIx = i; break;
                case "#chapter":
                    _chapterIx = i; break;
                case "#enviroBefore":
                    _enviroBeforeIx = i; break;
                case "#enviroAfter":
                    _enviroAfterIx = i; break;
                case "#storyDocument":
                    _storyDocIx = i; break;
                case "#gameplayDocument":
                    _gameplayDocIx = i; break;
                case "#actors":
                    _actorsIx = i; break;
                case "#debug":
                    _debugIx = i; break;
                case "#themes":
                    _themesIx = i; break;
				case "#S1E":
                    _star1EasyIx = i; break;
                case "#S2E":
                    _star2EasyIx = i; break;
                case "#S3E":
                    _star3EasyIx = i; break;
                case "#S1M":
                    _star1MediumIx = i; break;
                case "#S2M":
                    _star2MediumIx = i; break;
                case "#S3M":
                    _star3MediumIx = i; break;
                case "#S1H":
                    _star1HardIx = i; break;
                case "#S2H":
                    _star2HardIx = i; break;
                case "#S3H":
                    _star3HardIx = i; break;
                default:
                    break;
            }
        }

        // A missing column is only logged. Later rows then fail on index -1 and get skipped one at
        // a time.
        if (_levelIx == -1)
        {
            LogSheetError("Missing column", "#level");
        }
        if (_locationsIx == -1)
        {
            LogSheetError("Missing column", "#locations");
        }
        if (_chapterIx == -1)
        {
            LogSheetError("Missing column", "#chapter");
        }
        if (_enviroBeforeIx == -1)
        {
            LogSheetError("Missing column", "#enviroBefore");
        }
        if (_enviroAfterIx == -1)
        {
            LogSheetError("Missing column", "#enviroAfter");
        }
        if (_actorsIx == -1)
        {
            LogSheetError("Missing column", "#actors");
        }
        if (_themesIx == -1)
        {
            LogSheetError("Missing column", "#themes");
        }
        if (_storyDocIx == -1)
        {
            LogSheetError("Missing column", "#storyDocument");
        }
        if (_gameplayDocIx == -1)
        {
            LogSheetError("Missing column", "#gameplayDocument");
        }
        // All nine star columns are checked one by one, so each missing one logs its own error.
        if (_star1EasyIx == -1)
        {
            LogSheetError("Missing column", "#S1E");
        }
        if (_star1MediumIx == -1)
        {
            LogSheetError("Missing column", "#S1M");
        }
        if (_star1HardIx == -1)
        {
            LogSheetError("Missing column", "#S1H");
        }
        if (_star2EasyIx == -1)
        {
            LogSheetError("Missing column", "#S2E");
        }
        if (_star2MediumIx == -1)
        {
            LogSheetError("Missing column", "#S2M");
        }
        if (_star2HardIx == -1)
        {
            LogSheetError("Missing column", "#S2H");
        }
        if (_star3EasyIx == -1)
        {
            LogSheetError("Missing column", "#S3E");
        }
        if (_star3MediumIx == -1)
        {
            LogSheetError("Missing column", "#S3M");
        }
        if (_star3HardIx == -1)
        {
            LogSheetError("Missing column", "#S3H");
        }
    }

    public override void AddRow(IList<object> row)
    {
        // The count goes up before any early return, so reported numbers follow the sheet's row
        // order and not the number of kept rows.
        _rowNumber++;

        // Any text in the optional #debug column leaves that row out of the build completely.
        if (_debugIx != -1 && SheetReader.ValueOrNull(row, _debugIx).ToString().Trim() != "")
        {
            return;
        }

        LevelSheetData data = null;

        // List columns use ValueOrNull and tolerate short rows. The other columns index directly
        // and throw when a row is short or a column is missing, and that row is then logged and
        // dropped.
        try
        {
            string[] locations = SheetReader.BuildArrayOfStrings(row, _locationsIx);
            string[] actors = SheetReader.BuildArrayOfStrings(row, _actorsIx);
            string[] themes = SheetReader.BuildArrayOfStrings(row, _themesIx);

            // data is assigned only if every cell read succeeds. If a read fails, the catch
            // returns, so data is never used while still null.
            data = new LevelSheetData
            {
                level = SheetReader.ReduceWhiteSpaces(row[_levelIx].ToString()),
                type = _typeIx != -1 && row.Count > _typeIx ? SheetReader.ReduceWhiteSpaces(row[_typeIx].ToString()) : "",
			    locations = locations,
                chapter = SheetReader.ReduceWhiteSpaces(row[_chapterIx].ToString()),
                enviroBefore = SheetReader.ReduceWhiteSpaces(row[_enviroBeforeIx].ToString()),
                enviroAfter = SheetReader.ReduceWhiteSpaces(row[_enviroAfterIx].ToString()),
                storyDoc = SheetReader.ReduceWhiteSpaces(row[_storyDocIx].ToString()),
                gameplayDoc = SheetReader.ReduceWhiteSpaces(row[_gameplayDocIx].ToString()),
				actors = actors,
				themes = themes,
                star1Easy = SheetReader.ReduceWhiteSpaces(row[_star1EasyIx].ToString()),
                star2Easy = SheetReader.ReduceWhiteSpaces(row[_star2EasyIx].ToString()),
                star3Easy = SheetReader.ReduceWhiteSpaces(row[_star3EasyIx].ToString()),
                star1Medium = SheetReader.ReduceWhiteSpaces(row[_star1MediumIx].ToString()),
                star2Medium = SheetReader.ReduceWhiteSpaces(row[_star2MediumIx].ToString()),
                star3Medium = SheetReader.ReduceWhiteSpaces(row[_star3MediumIx].ToString()),
                star1Hard = SheetReader.ReduceWhiteSpaces(row[_star1HardIx].ToString()),
                star2Hard = SheetReader.ReduceWhiteSpaces(row[_star2HardIx].ToString()),
                star3Hard = SheetReader.ReduceWhiteSpaces(row[_star3HardIx].ToString())
            };
        }
        catch (System.Exception e)
        {
            // The row number and the exception message together point to the cell that failed, for
            // example an index out of range from a short row.
            UnityEngine.Debug.LogError("Couldn't read LevelSheet row (" + _rowNumber + "): " + e.Message);
            return;
        }

        // A blank type counts as TM. Only TM and ML rows get a levelOrder, so any other type keeps
        // 0.
        if (data.type == "" || data.type == "TM")
        {
            // Trace: rows typed TM, ML, blank, TM give levelOrder 1, 1, 2, 3. The blank row counts
            // as the second TM, and the ML row has its own count of 1.
            _levelOrder++;
            // A blank type is stored as "TM", so code reading rows never sees an empty type for
            // these rows.
            data.type = "TM";
            data.levelOrder = _levelOrder;
        }
        else if (data.type == "ML")
        {
            // An ML row never moves _levelOrder, so TM numbering has no gaps because of ML rows.
            _MLOrder++;
            data.levelOrder = _MLOrder;
        }

        // A duplicate level name overwrites the earlier entry, but the order counter has still
        // moved on.
        rows[data.level] = data;
    }
}
