/*
 * Parses a story timeline sheet into a list of Row records and turns place strings into world
 * positions. SheetReader calls SetColumnNames first to map the '#'-prefixed headers to column
 * indices, then AddRow for each data row, which reads every cell through those indices.
 * TryParseLocation resolves a grid address such as "b3", optionally followed by a "+(x:y)" offset
 * in hundredths, relative to the top-left corner of the StoryGrid field. Clone copies the parsed
 * rows into a new sheet.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using UnityEngine;

public class TimelineSheet : ISheetTarget
{
    private int _rowNumber = 1;

    /// <summary>
    /// Each index stays -1 when its header is absent.
    /// </summary>
    private int _eventIx = -1;
    private int _delayIx = -1;
    private int _durationIx = -1;
    private int _actorIx = -1;
    private int _placeIx = -1;
    private int _argIx = -1;
    private int _textIx = -1;
    private int _textModifierIx = -1;

    /// <summary>
    /// Origin of every location: half the scaled field width to the left of zero and three quarters
    /// of the scaled field height above it, where the field size is multiplied by gridSize.
    /// </summary>
    private static readonly float minX = StoryGrid.fieldSize.x * -0.5f * StoryGrid.gridSize;
    private static readonly float maxY = StoryGrid.fieldSize.y * 0.75f * StoryGrid.gridSize;

    /// <summary>
    /// One parsed timeline step. The arguments are kept in a queue so they can be taken in column
    /// order.
    /// </summary>
    public class Row
    {
        public string ev;
        public float delay;
        public float duration;

        public string[] actors;
        public string[] places;
        public Queue<string> args;

        public string text;
        public string textModifier;
    }

    public List<Row> data = new List<Row>();

    public void SetColumnNames(IList<object> columnNames)
    {
        for (int i = 0; i < columnNames.Count; i++)
        {
            switch (columnNames[i].ToString())
            {
                case "#event":
                    _eventIx = i;
                    break;

                case "#delay":
                    _delayIx = i;
                    break;

                case "#duration":
                    _durationIx = i;
                    break;

                case "#actor":
                    _actorIx = i;
                    break;

                case "#place":
                    _placeIx = i;
                    break;

                case "#arg":
                    _argIx = i;
                    break;

                case "#text":
                    _textIx = i;
                    break;

                case "#textModifier":
                    _textModifierIx = i;
                    break;

                default:
                    break;
            }
        }
    }

    public void AddRow(IList<object> row)
    {
        // Counting starts at 1 for the header row, so errors name the sheet row. Delay falls back
        // to 0 and duration to -1 when their cells do not parse. Any exception while building the
        // Row is logged and that row is skipped.
        _rowNumber++;

        string[] args = SheetReader.BuildArrayOfStrings(row, _argIx);

        Queue<string> argqueue = new Queue<string>();
        foreach (string s in args)
        {
            argqueue.Enqueue(s);
        }

        string[] actors = SheetReader.BuildArrayOfStrings(row, _actorIx);
        string[] places = SheetReader.BuildArrayOfStrings(row, _placeIx);

        try
        {
            var tlr = new Row()
            {
                ev = SheetReader.ReduceWhiteSpaces(SheetReader.ValueOrNull(row, _eventIx).ToString()),
                delay = ParseDelay(SheetReader.ReduceWhiteSpaces(SheetReader.ValueOrNull(row, _delayIx).ToString())),
                duration = ParseDuration(SheetReader.ReduceWhiteSpaces(SheetReader.ValueOrNull(row, _durationIx).ToString())),

                actors = actors,
                places = places,
                args = argqueue,

                text = SheetReader.ReduceWhiteSpaces(SheetReader.ValueOrNull(row, _textIx).ToString()),
                textModifier = SheetReader.ReduceWhiteSpaces(SheetReader.ValueOrNull(row, _textModifierIx).ToString())
            };

            data.Add(tlr);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Couldn't read StorySheet row (" + _rowNumber + "): " + e.Message);
        }
    }

    /// <summary>
    /// Starts at the field corner and adds each parsed part. An empty place returns the corner with
    /// success. "b3+(10:20)" adds (1.8, -3) and (0.1, -0.2, 0), giving (minX + 1.9, maxY - 3.2, 0).
    /// A failed part still adds its fallback position, and success becomes false when either part
    /// fails.
    /// </summary>
    public static bool TryParseLocation(string place, out Vector3 location)
    {
        location = new Vector3(minX, maxY, 0);
        Vector3 parsedPos = Vector3.zero;
        bool success = true;

        if (place == "")
        {
            return success;
        }

        string[] coords = place.Split('+');

        success = TryParseAddress(coords[0], out parsedPos);
        location += parsedPos;

        if (coords.Length > 1)
        {
            success &= TryParseCoords(coords[1], out parsedPos);
            location += parsedPos;
        }

        return success;
    }

    /// <summary>
    /// Parses every place even after a failure, so positions is always fully filled; the result is
    /// true only if every place parses.
    /// </summary>
    public static bool TryParseLocation(string[] places, out Vector3[] positions)
    {
        bool success = true;

        positions = new Vector3[places.Length];
        for (int i = 0; i < places.Length; i++)
        {
            success &= TryParseLocation(places[i], out positions[i]);
        }

        return success;
    }

    /// <summary>
    /// Accepts exactly one letter followed by digits, in either case. The letter picks the column
    /// counting from 0 and the 1-based number picks the row, each cell 1.2 units across, centered,
    /// with rows going down. A mismatch returns false with position (0, 0, -1).
    /// </summary>
    private static bool TryParseAddress(string place, out Vector3 position)
    {
        Regex regex = new Regex(@"\A([a-zA-Z])(\d+)\Z", RegexOptions.IgnoreCase);
        Match match = regex.Match(place);

        position = new Vector3(0, 0, -1);
        if (!match.Success)
        {
            return match.Success;
        }

        int x = char.ToLower(match.Groups[1].Value[0]) - 97;
        float y = float.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture) - 1;
        position = new Vector2(1.2f * (0.5f + x), -1.2f * (0.5f + y));

        return match.Success;
    }

    /// <summary>
    /// Parses "(x:y)" or "(x:y:z)" with integer x and y and an optional z that may carry a
    /// fraction. x and y are scaled by 0.01 and y is negated, so "(10:20:2)" gives (0.1, -0.2, 2).
    /// A mismatch returns false with a zero position.
    /// </summary>
    public static bool TryParseCoords(string place, out Vector3 position)
    {
        Regex regex = new Regex(@"\A\((-?\d+):(-?\d+):?(-?\d+(.\d*)?)?\)\Z", RegexOptions.IgnoreCase);
        Match match = regex.Match(place);
        position = Vector3.zero;
        if (!match.Success)
        {
            return match.Success;
        }

        float x = float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
        float y = float.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
        float z = 0f;
        if ((match.Groups.Count >= 3) && (match.Groups[3].Value != ""))
        {
            z = float.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
        }

        position = new Vector3(0.01f * x, -0.01f * y, z);

        return match.Success;
    }

    /// <summary>
    /// Empty or unparsable text gives -1.
    /// </summary>
    private float ParseDuration(string duration)
    {
        float durationFloat;
        if (!float.TryParse(duration, NumberStyles.Float, CultureInfo.InvariantCulture, out durationFloat))
        {
            durationFloat = -1f;
        }

        return durationFloat;
    }

    /// <summary>
    /// Empty or unparsable text gives a delay of 0.
    /// </summary>
    private float ParseDelay(string delay)
    {
        float delayFloat;
        if (!float.TryParse(delay, NumberStyles.Float, CultureInfo.InvariantCulture, out delayFloat))
        {
            delayFloat = 0f;
        }

        return delayFloat;
    }

    /// <summary>
    /// Builds a copy with its own Row objects, args queues and places arrays, while actors arrays
    /// and strings are shared with this sheet. Only data is copied, so the clone's column indices
    /// stay -1 and its row counter starts at 1.
    /// </summary>
    public TimelineSheet Clone()
    {
        TimelineSheet clone = new TimelineSheet();

        foreach (Row record in data)
        {
            Row cloneRecord = new Row();

            clone.data.Add(cloneRecord);
        }

        for (int i = 0; i < data.Count; i++)
        {
            Row srcRow = clone.data[i];

            // Use actors from target timeline.
            srcRow.actors = data[i].actors;

            srcRow.args = new Queue<string>();
            // Each source queue is turned through once, dequeuing and re-enqueuing every element.
            // It ends in its original order, the clone gets the same order, and Count stays
            // constant during the loop.
            for (int j = 0; j < data[i].args.Count; j++)
            {
                string s = data[i].args.Dequeue();
                string n = s;
                data[i].args.Enqueue(n);
                srcRow.args.Enqueue(s);
            }
            srcRow.delay = data[i].delay;
            srcRow.duration = data[i].duration;
            srcRow.ev = data[i].ev;
            srcRow.places = new string[data[i].places.Length];
            for (int j = 0; j < data[i].places.Length; j++)
            {
                string o = data[i].places[j];
                srcRow.places[j] = o;
            }
            srcRow.text = data[i].text;
            srcRow.textModifier = data[i].textModifier;
        }

        return clone;
    }
}
