using UnityEngine;

[System.Serializable]
public struct Variable
{
    public string name;
    Value value;
    public Twine twine;

    /// <summary>
    /// Creation of variable.
    /// Adds self to dictionary.
    /// Checks if variable is made correctly (no whitespace variable names etc)
    /// </summary>
    /// <param name="name"></param>
    /// <param name="value"></param>
    /// <param name="twine"></param>
    public Variable(string name, string value, Twine twine)
    {
        this.twine = twine;

        this.name = name;
        this.value = new Value(value);

        #region - - - - - - Variable name error checking - - - - - - -
        if (name != string.Empty && !twine.variables.ContainsKey(name))
        {
            if (name.Length == 0)
            {
                Debug.LogError("Illegal variable name \"\"");
            }
            else
            {
                if (name[0] != '_' && !char.IsLetter(name[0]))
                {
                    Debug.LogError("Illegal variable name starting with '" + name[0] + "'");
                }
                for (int i = 1; i < name.Length; i++)
                {
                    if (!ValidVariableNameChar(name[i]))
                    {
                        Debug.LogError("Illegal variable name containing '" + name[i] + "'");
                        break;
                    }
                }
            }
            twine.variables.Add(name, this);
        }
        #endregion - - - - - - - - - - -  - - - - - - - - - - - - - - -
    }

    /// <summary>
    /// Returns the value of self
    /// </summary>
    /// <returns></returns>
    public Value GetValue()
    {
        return this.value;
    }

    /// <summary>
    /// Sets the value of self
    /// </summary>
    /// <param name="newValue"></param>
    public void SetValue(string newValue)
    {
        twine.variables[this.name] = new Variable(name, newValue, twine);
    }   

    public static bool ValidVariableNameChar(char character)
    {
        return (character == '_' || char.IsLetterOrDigit(character));
    }
}
