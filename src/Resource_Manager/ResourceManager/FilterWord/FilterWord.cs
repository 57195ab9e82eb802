/*
 * Builds FilterWordList from the comma-separated lines of the Text/FilterWords text asset in
 * Resources. It drops empty entries and any word already seen anywhere earlier in the file.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

////////////////////////////////////////////////////////////////
/// InitFilterWord
////////////////////////////////////////////////////////////////
public partial class ResouceManager : MonoBehaviour
{
	private void InitFilterWord()
    {
        var TempDicFilterWord = new Dictionary<string, bool>();

        TextAsset Text = Resources.Load("Text/FilterWords") as TextAsset;
        ByteReader Reader = new ByteReader(Text);

        string S = string.Empty;
        // Reading ends at the first line that ReadLine returns as null or empty, so words after a
        // blank line are not read.
        while (string.IsNullOrEmpty(S = Reader.ReadLine()) == false)
        {
            string[] strings = S.Split(',');

            // Each line is walked from its last entry to its first. For "a,b,,a", the last "a" is
            // added, the empty entry is skipped, "b" is added and the first "a" is skipped as a
            // duplicate, giving a then b.
            for (int i = strings.Length - 1; i >= 0; --i)
            {
                if (string.IsNullOrEmpty(strings[i]) == true)
                {
                    continue;
                }                

                if (TempDicFilterWord.ContainsKey(strings[i]) == true)
                {
                    continue;
                }

                TempDicFilterWord.Add(strings[i], true);
                FilterWordList.Add(strings[i]);
            }
        }

        TempDicFilterWord.Clear();
    }
}
