using System;
using System.Collections.Generic;

// A DropDownListController whose options are the names of an enum (EnumType), "None" first.
public class DropDownEnumListController : DropDownListController
{
    public string EnumType = "ObjectiveType";

    protected override List<string> GetOptions()
    {
        List<string> options = new List<string>();
        options.Add("None");
        string[] names = Enum.GetNames(Type.GetType(EnumType));
        for (int i = 0; i < names.Length; ++i)
        {
            if (names[i] != "None")
            {
                options.Add(names[i]);
            }
        }
        return options;
    }
}
