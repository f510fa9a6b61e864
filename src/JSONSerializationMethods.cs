using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Utility class for getting variables, values and objects string values (JSON format).
/// </summary>
public class JSONSerializationMethods
{
    /// <summary>
    /// Contains the stored variables in JSON format.
    /// </summary>
    private StringBuilder builder;

    /// <summary>
    /// Initializes an instance of JSONSerializer.
    /// </summary>
    public JSONSerializationMethods()
    {
        // One instance accumulates one document. Callers place AppendContinue between variables
        // and wrap the whole with AppendBeginObject and AppendEndObject.
        builder = new StringBuilder();
    }

    /// <summary>
    /// Returns current result of JSON string.
    /// </summary>
    /// <returns>Currently written JSON string.</returns>
    public string GetCurrentString()
    {
        if (builder == null) return string.Empty;
        return builder.ToString();
    }

    /// <summary>
    /// Appends a variable name and its value to the string builder.
    /// </summary>
    /// <param name="variableName">The name of the variable to append.</param>
    /// <param name="value">The value of the variable to append.</param>
    public void AppendVariable(string variableName, int value)
    {
        AppendString(variableName);

        AppendVariableValue(value);
    }

    /// <summary>
    /// Appends a variable name and its value to the string builder.
    /// </summary>
    /// <param name="variableName">The name of the variable to append.</param>
    /// <param name="value">The value of the variable to append.</param>
    public void AppendVariable(string variableName, float value)
    {
        AppendString(variableName);

        AppendVariableValue(value);
    }

    /// <summary>
    /// Appends a variable name and its value to the string builder.
    /// </summary>
    /// <param name="variableName">The name of the variable to append.</param>
    /// <param name="value">The value of the variable to append.</param>
    public void AppendVariable(string variableName, string value)
    {
        AppendString(variableName);

        AppendVariableValue(value);
    }

    /// <summary>
    /// Appends a variable name and its value to the string builder.
    /// </summary>
    /// <param name="variableName">The name of the variable to append.</param>
    /// <param name="value">The value of the variable to append.</param>
    public void AppendVariable(string variableName, bool value)
    {
        AppendString(variableName);

        AppendVariableValue(value);
    }

    /// <summary>
    /// Appends the name and value of a variable as an int array.
    /// </summary>
    /// <param name="variableName">The name of the variable to append.</param>
    /// <param name="listInt">The value of the variable to append.</param>
    public void AppendVariable(string variableName, int[] listInt)
    {
        AppendString(variableName);

        // For example, {1, 2} writes "name": [, a newline, "1,", a newline, then "2]".
        AppendArray(listInt, AppendInt);
    }

    /// <summary>
    /// Appends the name and value of a variable as a float array.
    /// </summary>
    /// <param name="variableName">The name of the variable to append.</param>
    /// <param name="listFloat">The value of the variable to append.</param>
    public void AppendVariable(string variableName, float[] listFloat)
    {
        AppendString(variableName);

        AppendArray(listFloat, AppendFloat);
    }

    /// <summary>
    /// Appends the name and value of a variable as a string array.
    /// </summary>
    /// <param name="variableName">The name of the variable to append.</param>
    /// <param name="listString">The value of the variable to append.</param>
    public void AppendVariable(string variableName, string[] listString)
    {
        AppendString(variableName);

        AppendArray(listString, AppendString);
    }

    /// <summary>
    /// Appends the name and serialization of an object in the IJSONSerializable.
    /// </summary>
    /// <param name="variableName">The name of the variable to append.</param>
    /// <param name="objectSerialized">The value of the variable to append.</param>
    public void AppendVariable(string variableName, IJSONSerialized objectSerialized)
    {
        AppendString(variableName);

        AppendVariableValue(objectSerialized);
    }

    /// <summary>
    /// Appends the name and value of a variable as an int dictionary.
    /// </summary>
    /// <param name="variableName">The name of the variable to append.</param>
    /// <param name="intValDictionary">The value of the variable to append.</param>
    public void AppendVariable(string variableName, IDictionary<string, int> intValDictionary)
    {
        AppendString(variableName);

        // Each entry is written as a nested "key": value pair through the AppendVariable overload
        // that matches the value type.
        AppendDictionary(intValDictionary, AppendVariable);
    }

    /// <summary>
    /// Appends the name and value of a variable as a float dictionary.
    /// </summary>
    /// <param name="variableName">The name of the variable to append.</param>
    /// <param name="floatValDictionary">The value of the variable to append.</param>
    public void AppendVariable(string variableName, IDictionary<string, float> floatValDictionary)
    {
        AppendString(variableName);

        AppendDictionary(floatValDictionary, AppendVariable);
    }

    /// <summary>
    /// Appends the name and value of a variable as a string dictionary.
    /// </summary>
    /// <param name="variableName">The name of the variable to append.</param>
    /// <param name="stringValDictionary">The value of the variable to append.</param>
    public void AppendVariable(string variableName, IDictionary<string, string> stringValDictionary)
    {
        AppendString(variableName);

        AppendDictionary(stringValDictionary, AppendVariable);
    }

    /// <summary>
    /// Appends the name and serialization of a list of objects in the IJSONSerializable.
    /// </summary>
    /// <param name="variableName">The name of the variable to append.</param>
    /// <param name="objectDictionary">The value of the variable to append.</param>
    public void AppendVariable(string variableName, IDictionary<string, IJSONSerialized> objectDictionary)
    {
        AppendString(variableName);

        AppendDictionary(objectDictionary, AppendVariable);
    }

    /// <summary>
    /// Appends a given object to the string builder.
    /// </summary>
    /// <param name="objectToSerialize">the object to be serialized.</param>
    private void AppendObject(IJSONSerialized objectToSerialize)
    {
        AppendBeginObject();
        // TranslateToJSON text is inserted as-is between the braces, so it must give only the
        // member list, without outer braces.
        builder.Append(objectToSerialize.TranslateToJSON());
        AppendEndObject();
    }

    /// <summary>
    /// Appends a list to the string builder.
    /// </summary>
    /// <typeparam name="T">the type of the given list.</typeparam>
    /// <param name="array">the list to be serialized.</param>
    /// <param name="appendTypeAction">the action performed to append each list value.</param>
    private void AppendArray<T>(T[] array, Action<T> appendTypeAction)
    {
        builder.Append(": ");

        builder.Append("[");
        builder.AppendLine();

        // Commas go only between elements. An empty array writes "[", a newline, then "]".
        for (int i = 0; i < array.Length; i++)
        {
            appendTypeAction(array[i]);
            AppendContinueInArray(i, array);
        }

        builder.Append("]");
    }

    /// <summary>
    /// Appends a dictionary to the string builder.
    /// </summary>
    /// <typeparam name="T">the type of the given dictionary.</typeparam>
    /// <param name="dictionary">the dictionary to be serialized.</param>
    /// <param name="appendKeyValueAction">the action performed to append each dictionary value.</param>
    private void AppendDictionary<T>(IDictionary<string, T> dictionary, Action<string, T> appendKeyValueAction)
    {
        builder.AppendLine(": ");

        AppendBeginObject();

        if (dictionary.Count > 0)
        {
            foreach (KeyValuePair<string, T> serializedDictionary in dictionary)
            {
                appendKeyValueAction(serializedDictionary.Key, serializedDictionary.Value);
                AppendContinue();
            }

            builder.Remove(builder.Length - 1, 1);
        }

        AppendEndObject();
    }

    /// <summary>
    /// Appends an integer value to the string builder.
    /// </summary>
    /// <param name="intValue">the integer value to be appended.</param>
    private void AppendInt(int intValue)
    {
        builder.Append(intValue);
    }

    /// <summary>
    /// Appends a float value to the string builder.
    /// </summary>
    /// <param name="floatValue">the float value to be appended.</param>
    private void AppendFloat(float floatValue)
    {
        // Invariant culture keeps the decimal point a dot, e.g. 1.5. Locales that use a comma
        // separator would otherwise write 1,5, which splits the value in JSON.
        builder.Append(floatValue.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Appends a string value to the string builder.
    /// </summary>
    /// <param name="stringValue">the string value to be appended.</param>
    private void AppendString(string stringValue)
    {
        builder.Append("\"");
        // The value is written between quotes with no escaping. Run RemoveEscapeChars first if it
        // may contain quotes or backslashes.
        builder.Append(stringValue);
        builder.Append("\"");
    }

    /// <summary>
    /// Appends a bool as an integer to the string builder.
    /// </summary>
    /// <param name="boolValue">the bool value to be appended.</param>
    private void AppendBool(bool boolValue)
    {
        // Bools are written as 1 or 0, not true or false, so readers must parse them as integers.
        AppendInt(boolValue ? 1 : 0);
    }

    /// <summary>
    /// Appends a variable value to the string builder.
    /// </summary>
    /// <param name="value">the value to be appended</param>
    private void AppendVariableValue(int value)
    {
        builder.Append(": ");

        AppendInt(value);
    }

    /// <summary>
    /// Appends a variable value to the string builder.
    /// </summary>
    /// <param name="value">the value to be appended</param>
    private void AppendVariableValue(float value)
    {
        builder.Append(": ");

        AppendFloat(value);
    }

    /// <summary>
    /// Appends a variable value to the string builder.
    /// </summary>
    /// <param name="value">the value to be appended</param>
    private void AppendVariableValue(string value)
    {
        builder.Append(": ");

        AppendString(value);
    }

    /// <summary>
    /// Appends a variable value to the string builder.
    /// </summary>
    /// <param name="value">the value to be appended</param>
    private void AppendVariableValue(IJSONSerialized value)
    {
        builder.Append(": ");

        AppendObject(value);
    }

    /// <summary>
    /// Appends a variable value to the string builder.
    /// </summary>
    /// <param name="value">the value to be appended</param>
    private void AppendVariableValue(bool value)
    {
        builder.Append(": ");

        AppendBool(value);
    }

    /// <summary>
    /// Adds additional comma to further extend the serialization.
    /// </summary>
    public void AppendContinue()
    {
        // Writes a comma and a newline. Callers add it between variables themselves and not after
        // the last one.
        builder.AppendLine(",");
    }

    /// <summary>
    /// Adds an additional content continuation (comma, if there is more to serialize)
    /// in arrays.
    /// </summary>
    /// <typeparam name="T">the array type.</typeparam>
    /// <param name="index">the array index.</param>
    /// <param name="array">the array itself.</param>
    private void AppendContinueInArray<T>(int index, T[] array)
    {
        // For example, with length 3, commas follow indexes 0 and 1 only.
        if (index + 1 < array.Length)
        {
            AppendContinue();
        }
    }

    /// <summary>
    /// Adds a beginning of a new object.
    /// </summary>
    public void AppendBeginObject()
    {
        builder.AppendLine("{");
    }

    /// <summary>
    /// Adds an ending line of an object.
    /// </summary>
    public void AppendEndObject()
    {
        // The newline ends the last member's line so the closing brace sits on its own line,
        // followed by another newline.
        builder.AppendLine();
        builder.AppendLine("}");
    }

    /// <summary>
    /// Removes every backslash and double quote. For example, a"b\c becomes abc.
    /// </summary>
    public string RemoveEscapeChars(string stringValue)
    {
        // Regex.Escape turns each character into a literal pattern, so the backslash and the quote
        // are matched as plain characters.
        string rem = Regex.Escape("\\");
        string result = Regex.Replace(stringValue, rem, "");
        rem = Regex.Escape("\"");
        result = Regex.Replace(result, rem, "");
        return result;
    }
}
