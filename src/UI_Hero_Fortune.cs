using UnityEngine;
using UnityEngine.UI;

using System.Text;

public class UI_Hero_Fortune : MonoBehaviour
{
	public const int TotalMonStick = 100;

	public Text txtLuckVal;
	public Text txtNumber;
	public Text txtTitle;
	public Text txtSequence;
	public GameObject gamObjPoetry;
	public Text[] txtPoetry;

	StringBuilder poetrySB;

	void Awake()
	{
		poetrySB = new StringBuilder();
	}

	/// <summary>
	/// Fills the fortune texts and splits the poem across the line Text fields.
	/// </summary>
	public void Init(string number, string title, string seq, string comment, string poetry)
	{
		if (poetrySB == null)
		{
			poetrySB = new StringBuilder();
		}
		txtLuckVal.text = comment;
		txtNumber.text = number;
		txtTitle.text = title;
		txtSequence.text = seq;

		// Show text for every 7 characters
		// Separated by whitespace
		poetrySB.Length = 0;
		int length = poetry.Length;
		int charCount = 0;
		int paraCount = 0;
		int paraMaxIdx = txtPoetry.Length - 1;

		for (int i = 0; i < length; i++)
		{
			// Only shown characters count toward the seven-character limit; whitespace is not
			// shown and ends a line early.
			bool isWhitespace = char.IsWhiteSpace(poetry[i]);
			if (!isWhitespace)
			{
				poetrySB.Append(poetry[i]);
				++charCount;
			}

			// A line ends at whitespace after shown characters, after seven characters, or at the
			// last character, e.g. "abcdefghij" becomes "abcdefg" and "hij", and "abcdefg hij"
			// too.
			if ((isWhitespace && charCount > 0) || charCount >= 7 || i == length - 1)
			{
				txtPoetry[paraCount].text = poetrySB.ToString();
				charCount = 0;
				++paraCount;
				poetrySB.Length = 0;

				// Text beyond the available line fields is dropped.
				if (paraCount > paraMaxIdx)
					break;
			}
		}

		// Clears lines left over from an earlier, longer poem.
		for (int j = paraCount; j < txtPoetry.Length; j++)
			txtPoetry[j].text = string.Empty;
	}
}
