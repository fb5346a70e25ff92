using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Questions of an English test and the answer choices shown on its buttons.
/// </summary>
public class EngTestData
{
	// The EnglishTest board has this many answer buttons.
	const int MAX_EXAMPLES = 10;

	public class Q
	{
		public int id;
		public int level;
		public int grade;
		public string text;
		public string correct;
		public string correct2;
		public string snd_name;
		public string snd_eng;
		public string image;
	}

	public List<Q> q_list = new List<Q>();
	public List<string> examples = new List<string>();

	public void load(List<WordData> words)
	{
		q_list.Clear();
		foreach (WordData w in words)
		{
			var q = new Q();
			q.id = w.pkidx;
			q.level = w.level;
			q.grade = w.grade;
			q.text = w.word_jp;
			q.correct = w.word_en;
			q.correct2 = w.speech_eng;
			q.snd_name = w.snd_jp;
			q.snd_eng = w.snd_en;
			q.image = w.img_name;
			q_list.Add(q);
		}
		initExamples();
		shuffle(0);
	}

	/// <summary>
	/// Reads the level's questions from a csv TextAsset: a header line, then
	/// level,text,correct,snd_name,image,choices (further wrong choices separated by "/"). The
	/// check-up keeps the file's order so its results compare.
	/// </summary>
	public bool load(int level, string data_file, bool is_brain_doc_mode)
	{
		var asset = Resources.Load<TextAsset>(data_file);
		if (asset == null) return false;

		q_list.Clear();
		var choices = new List<string>();
		Q q = null;
		new CSVParser((i, line) => q = new Q(), (i) => { if (q.level == level) q_list.Add(q); }, (i, c, v) =>
		{
			if (c == 0) int.TryParse(v, out q.level);
			else if (c == 1) q.text = v;
			else if (c == 2) q.correct = v;
			else if (c == 3) q.snd_name = v;
			else if (c == 4) q.image = v;
			else if (c == 5 && q.level == level) choices.AddRange(v.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
			return true;
		}).Parse(asset.text);

		initExamples();
		foreach (var c in choices)
		{
			if (examples.Count < MAX_EXAMPLES && !examples.Contains(c)) examples.Add(c);
		}
		shuffle(1);
		if (!is_brain_doc_mode) shuffle(0);
		return q_list.Count > 0;
	}

	/// <summary>
	/// The choices are the questions' answers, each once.
	/// </summary>
	public void initExamples()
	{
		examples.Clear();
		foreach (var q in q_list)
		{
			if (examples.Count < MAX_EXAMPLES && !examples.Contains(q.correct)) examples.Add(q.correct);
		}
	}

	/// <summary>
	/// m=0 shuffles the questions' order, m=1 the choices' order.
	/// </summary>
	public void shuffle(int m)
	{
		if (m == 0) shuffle(q_list);
		else shuffle(examples);
	}

	static void shuffle<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T t = list[i];
			list[i] = list[j];
			list[j] = t;
		}
	}
}
