using UnityEngine;
using System.Collections;

public partial class ObjectText
{
	/// <summary>
	/// One paragraph: words are drawn one by one and laid into lines of at most width (a longer
	/// word gets a line of its own); lines stack downwards from y 0 and take the align. textSize
	/// is the widest line by the sum of the line steps.
	/// </summary>
	protected GameObject createAbzac (string text, float width, Vector2 spaceSize, out Vector2 textSize)
	{
		GameObject abzac = new GameObject("text-data");
		// The row step of FONT.getText, scaled like the space.
		float lineHeight = spaceSize.y*1.2f*1.15f;
		string[] words = text.Split(' ');
		ArrayList lineWords = new ArrayList();
		float wordsWidth = 0f;
		textSize = Vector2.zero;
		// The extra pass after the last word closes the last line.
		for (int i = 0; i<=words.Length; i++)
		{
			GameObject word = null;
			float wordWidth = 0f;
			if (i<words.Length)
			{
				if (words[i].Length==0) continue;
				word = getText(size, fontType, FONT.Align.CENTER, valign, words[i]);
				wordWidth = getObjSize(word).width*word.transform.localScale.x;
			}
			if (lineWords.Count>0 && (word==null || wordsWidth+lineWords.Count*spaceSize.x+wordWidth > width))
			{
				GameObject line = createLine(lineWords, width, spaceSize.x, false);
				float w = wordsWidth+(lineWords.Count-1)*spaceSize.x;
				// createLine justifies a line whose words fill more than 80% of width.
				if (lineWords.Count>1 && wordsWidth/width > 0.8f) w = width;
				float x = 0f;
				if (align==FONT.Align.CENTER) x = -w/2;
				if (align==FONT.Align.RIGHT) x = -w;
				line.transform.parent = abzac.transform;
				line.transform.localPosition = new Vector3(x, -textSize.y, 0);
				textSize = new Vector2(Mathf.Max(textSize.x, w), textSize.y+lineHeight);
				lineWords.Clear();
				wordsWidth = 0f;
			}
			if (word!=null)
			{
				lineWords.Add(word);
				wordsWidth += wordWidth;
			}
		}
		return abzac;
	}
}
