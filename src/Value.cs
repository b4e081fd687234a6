using UnityEngine;

[System.Serializable]
public struct Value
{
    public Type type;
    public enum Type
    {
        Null, Float, String, Bool
    }
    public string data;
    /// <summary>
    /// Constructor - Finds type of value and assigns the data to string of type
    /// </summary>
    /// <param name="value"></param>
    public Value(string value)
    {
        this.type = Type.Null;
        this.data = string.Empty;

        #region - - - - - - You Did Something Wrong - - - - - - 
        if (value.Length == 0)
        {
            Debug.LogError("Empty value created!");
            return;
        }
        #endregion - - - - - - - - - - - - - - - - - - - - - - - - 

        #region - - - - - - String - - - - - - 
        if (value.Length >= 2)
        {
            if (value[0] == '\"' && value[value.Length - 1] == '\"')
            {
                type = Type.String;
                this.data = value;
                return;
            }
        }
        #endregion - - - - - - - - - - - - - - - - - - - - - - - -
        
        #region - - - - - - Bool - - - - - - - -
        if (value == "true" || value == "false")
        {
            type = Type.Bool;
            this.data = value;
            return;
        }
        #endregion - - - - - - - - - - - - - - - - - - - - - - - - 

        #region - - - - - Float or Variable name - - - - - -
        {
            int decimalIterator = 0;
            char firstChar = ' ';
            
            for (int i = 0; i < value.Length; i++)
            {
                #region - - - - - - Finding Type of First Char - - - - - - 
                if (firstChar == ' ' && value[i] != ' ')
                {
                    /// firstChar is our flag to determine if we are still searching or not.
                    /// If this is a space we are still searching
                    /// 

                    firstChar = value[i];
                    /// We have found a char, assign it to firstChar
                    /// 

                    if (!char.IsDigit(firstChar) && firstChar != '.' && firstChar != '-')
                    {
                        /// The first char is not valid for a number, therefore it must be a variable name
                        /// 

                        type = Type.String;
                        this.data = value;
                        break;
                    }
                    if (firstChar == '.') decimalIterator ++;
                }
                #endregion - - - - - - - - - - - - - - - - - - - - - - - - 
                else
                {
                    #region - - - - - - Float Validation - - - - - - - 
                    if (!char.IsDigit(value[i]) && value[i] != '.' || value[i] == '.' && decimalIterator > 0)
                    {
                        /// Some incorrect characters or dots found
                        /// 

                        type = Type.String;
                        this.data = value;
                        break;
                    }
                    #endregion - - - - - - - - - - - - - - - - - - - - - - - - 
                    #region - - - - - - Decimal counting - - - - - - - 
                    if (value[i] == '.')
                    {
                        decimalIterator ++;
                    }
                    #endregion - - - - - - - - - - - - - - - - - - - - - - - - 
                }
            }
            if (type == Type.Null)
            {
                /// Still nothing found, must be a float (because previous statements)
                /// 

                type = Type.Float;
                this.data = value;
            }

        }
        #endregion - - - - - - - - - - - - - - - - - - - - - - - - 



    }
}
