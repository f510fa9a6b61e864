/*
 * Parses a text of weighted alternatives into a tree and draws random words from it.
 * RandomExprParser walks the string with a shared cursor, building RandomExpr nodes whose content
 * is either a word string or a list of child nodes. Parse then normalizes weights so each list's
 * children sum to one, and Random descends the tree, choosing one child per level. For example,
 * "2*a b" yields a with weight 2/3 and b with weight 1/3.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class RandomExpr
{
  private object _content;
  private float _weight;
  private float _baseWeight;

  public float Weight { get { return _weight; } }
  public float BaseWeight { get { return _baseWeight; } }

  /// <summary>
  /// _baseWeight keeps the parsed weight so Normalize can always recompute from the original
  /// values, while _weight holds the normalized share that Random uses.
  /// </summary>
  public RandomExpr(object ob, float f = 1.0f)
  {
    _content = ob;
    _weight = f;
    _baseWeight = f;
  }

  /// <summary>
  /// Sets this node's weight to its share of sum, then normalizes its children against the total of
  /// their base weights, recursing down the tree. With sum 0, as in the root call, the node keeps
  /// its weight; children whose base weights total 0 keep theirs too.
  /// </summary>
  public void Normalize(float sum = 0f)
  {
    if (sum != 0f)
    {
      _weight = _baseWeight / sum;
    }
    List<RandomExpr> listOfExprs = _content as List<RandomExpr>;
    if (listOfExprs == null)
    {
      return;
    }

    float baseWeightSum = 0;
    foreach (var e in listOfExprs)
    {
      baseWeightSum += e.BaseWeight;
    }

    foreach (var e in listOfExprs)
    {
      e.Normalize(baseWeightSum);
    }
  }

  public void Add(RandomExpr re)
  {
    List<RandomExpr> listOfExprs = _content as List<RandomExpr>;
    if (listOfExprs == null)
    {
      return;
    }
    listOfExprs.Add(re);
  }


  /// <summary>
  /// Leaves return their text, and an empty list returns null. Otherwise a uniform draw in [0,1] is
  /// compared with the running total of the child weights. With weights 0.75 and 0.25, a draw of
  /// 0.8 passes the first child (0.75) and picks the second at 1.0.
  /// </summary>
  public string Random()
  {
    List<RandomExpr> listOfExprs = _content as List<RandomExpr>;
    if (listOfExprs == null)
    {
      return _content.ToString();
    }

    if (listOfExprs.Count == 0)
    {
      return null;
    }

    float acc = 0f;
    float rnd = UnityEngine.Random.value;
    foreach (var e in listOfExprs)
    {
      acc += e.Weight;
      if (rnd <= acc)
      {
        return e.Random();
      }
    }

    // Reached when rounding or unnormalized weights leave the total below the draw; the last child
    // is then chosen.
    return listOfExprs[listOfExprs.Count - 1].Random();
  }

  /// <summary>
  /// Renders the tree back as text, with lists in parentheses and any weight other than 1 as a
  /// prefix, so "a b" prints as "(0.5*a 0.5*b)" after Parse.
  /// </summary>
  override public string ToString()
  {
    string content;
    List<RandomExpr> listOfExprs = _content as List<RandomExpr>;
    if (listOfExprs != null)
    {
      string[] strings = new string[listOfExprs.Count];
      for (int i = 0; i < strings.Length; i++)
      {
        strings[i] = listOfExprs[i].ToString();
      }
      content = '(' + string.Join(" ", strings) + ')';
    }
    else
    {
      content = _content.ToString();
    }

    if (_weight != 1.0f)
    {
      return _weight + "*" + content;
    }
    else
    {
      return content;
    }
  }
};

public class RandomExprParser
{
  /// <summary>
  /// Parse state shared by every method: the input, the cursor, and the input length.
  /// </summary>
  private string expr;
  private int pos;
  private int limit;

  private Exception ExEmpty()
  {
    return new Exception("Empty @" + pos);
  }

  private Exception ExBrackets(char left, char right)
  {
    return new Exception("No matching brackets " + left + right + " @" + pos);
  }

  private Exception ExDivZero()
  {
    return new Exception("Weights cannot sum to zero");
  }

  public RandomExpr Parse(string str)
  {
    expr = str;
    pos = 0;
    limit = str.Length;
    object root = ParseExpressionList();
    RandomExpr single = root as RandomExpr;
    // Wraps a single top-level expression in a one-element list, so the root is always a list and
    // its lone child is normalized to weight 1; "3*x" therefore always draws x.
    RandomExpr result = new RandomExpr(single != null ? new List<RandomExpr> { single } : root);
    result.Normalize();
    if (result == null)
    {
      result = new RandomExpr(root);
    }
    return result;
  }

  //This method does not call Normalize().
  public RandomExpr ParseKeyValueList(IList<KeyValuePair<string, float>> list)
  {
    return null;
  }

  /// <summary>
  /// Collects whitespace-separated expressions until the input ends or a character cannot start an
  /// expression, such as a closing bracket, which is left for ParseBracketExpr. Returns the lone
  /// RandomExpr when there is one, otherwise the list; empty input or empty brackets throw.
  /// </summary>
  private object ParseExpressionList()
  {
    var exprs = new List<RandomExpr>();

    while (pos < limit)
    {
      char c = expr[pos];
      if (c == ' ' || c == '\t' || c == '\n') { ++pos; continue; }

      var re = ParseExpression();
      if (re == null)
      {
        break;
      }

      exprs.Add(re);
    }

    if (exprs.Count == 0)
    {
      throw ExEmpty();
    }
    if (exprs.Count == 1)
    {
      return exprs[0];
    }
    else
    {
      return exprs;
    }
  }

  /// <summary>
  /// An expression is an optional number, an optional '*', then a bracketed group or a word; "50%a"
  /// gives weight 0.5 and content "a". Returns null when neither a group nor a word follows, which
  /// ends the enclosing list.
  /// </summary>
  private RandomExpr ParseExpression()
  {
    float weight = 1f;
    object content = null;

    char c = expr[pos];
    if (c == '.' || (c >= '0' && c <= '9'))
    {
      weight = ParseNumber();
      if (expr[pos] == '*')
      {
        pos++;
      }
      if (pos >= limit)
      {
        throw ExEmpty();
      }
    }

    c = expr[pos];
    switch (c)
    {
      case '(':
      case '[':
      case '{':
        content = ParseBracketExpr();
        break;

      default:
        if (c == '_' || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
        {
          content = ParseWord();
          break;
        }
        else
        {
          return null;
        }
    }

    return new RandomExpr(content, weight);
  }


  private object ParseBracketExpr()
  {
    char left = expr[pos];
    pos++;
    object result = ParseExpressionList();
    // The closer must match the opener: '[' needs ']', '(' needs ')', and '{' needs '}'.
    char right = left == '[' ? ']' : (left == '(' ? ')' : '}');
    if (pos >= limit || expr[pos] != right)
    {
      throw ExBrackets(left, right);
    }
    pos++;
    return result;
  }

  /// <summary>
  /// Reads letters and underscores only, so "ab2c" yields the word "ab", and the 2 is then read as
  /// the weight of "c".
  /// </summary>
  private string ParseWord()
  {
    int start = pos;
    char c = expr[pos];
    while (c == '_' || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
    {
      ++pos;
      if (pos >= limit) break;
      c = expr[pos];
    }
    return expr.Substring(start, pos - start);
  }

  /// <summary>
  /// Reads digits, an optional fraction, and an 'f' suffix allowed only after a decimal point. It
  /// parses with the invariant culture, so '.' is always the separator. A trailing '%' divides by
  /// 100, so "25%" gives 0.25 and "1.5f" gives 1.5.
  /// </summary>
  private float ParseNumber()
  {
    int start = pos;
    while (pos < limit && (expr[pos] >= '0' && expr[pos] <= '9'))
    {
      ++pos;
    }
    if (pos < limit && expr[pos] == '.')
    {
      ++pos;
      while (pos < limit && (expr[pos] >= '0' && expr[pos] <= '9'))
      {
        ++pos;
      }
      if (pos < limit && expr[pos] == 'f')
      {
        pos++;
      }
    }
    float result = float.Parse(expr.Substring(start, pos - start).TrimEnd('f'), CultureInfo.InvariantCulture);
    if (pos < limit && expr[pos] == '%')
    {
      result = result / 100f;
      ++pos;
    }

    return result;
  }
}
