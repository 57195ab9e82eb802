using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 화면 좌표 2D 선 그리기 (소환 그래프). 그린 선을 Clear 할 때까지 모아 두고, 그리는 쪽(렌더러)이 읽는다.
/// </summary>
public static class DrawLine2D64
{
	public struct Line
	{
		public Vector2 From;
		public Vector2 To;
		public Color LineColor;
		public int Width;
	}

	static List<Line> Lines = new List<Line>();

	public static List<Line> lines
	{
		get { return Lines; }
	}

	public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color, int width)
	{
		Line line;
		line.From = pointA;
		line.To = pointB;
		line.LineColor = color;
		line.Width = width;
		Lines.Add(line);
	}

	public static void Clear()
	{
		Lines.Clear();
	}
}
