/*
 * Shared state and helpers. The manager references are filled in by their owners in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public static class HQ
{
	public static ManagerMain main;
	public static ManagerDefault managerDefault;
	public static ManagerGen gen;
	public static Loading loading;
	public static ManagerEffects effects;
	public static ManagerSound sound;
	public static ManagerControls controls;
	public static CameraController camController;
	public static CameraInfluencer camInfluencer;
	public static Player player;

	public static class Preloads
	{
		public static GamePreloaded Game;
		public static EffectsPreloaded Effects;
	}

	public static string previousScene = string.Empty;
	public static int saveFrameCountDown;
	public static InputClass waitForInput = new InputClass();
	public static bool resolutionSet;

	/// <summary>
	/// The windowed size the start-up screens use (ResolutionOptions' default).
	/// </summary>
	public static void ApplyStartupScreenSize()
	{
		Screen.SetResolution(800, 600, false);
	}

	// === EASING

	public static class MathEasing
	{
		public enum types
		{
			Linear,
			ExpoEaseIn,
			ExpoEaseOut,
			SineEaseInOut
		}

		public static float CalculateEase(types type, float start, float end, float time, float duration)
		{
			switch (type) {
				case types.ExpoEaseIn: return ExpoEaseIn(start, end, time, duration);
				case types.ExpoEaseOut: return ExpoEaseOut(start, end, time, duration);
				case types.SineEaseInOut: return SineEaseInOut(start, end, time, duration);
				default: return Linear(start, end, time, duration);
			}
		}

		public static float Linear(float start, float end, float time, float duration)
		{
			if (time == duration) return end;
			if (time == 0) return start;
			return (end - start) * time / duration + start;
		}

		public static float ExpoEaseIn(float start, float end, float time, float duration)
		{
			if (time == duration) return end;
			if (time == 0) return start;
			return (end - start) * Mathf.Pow(2, 10 * (time / duration - 1)) + start;
		}

		public static float ExpoEaseOut(float start, float end, float time, float duration)
		{
			if (time == duration) return end;
			if (time == 0) return start;
			return (end - start) * (1 - Mathf.Pow(2, -10 * time / duration)) + start;
		}

		public static float SineEaseInOut(float start, float end, float time, float duration)
		{
			if (time == duration) return end;
			if (time == 0) return start;
			return -(end - start) / 2 * (Mathf.Cos(Mathf.PI * time / duration) - 1) + start;
		}
	}

	// One frame's step toward the target: (difference * multiplier + direction * linear) * deltaTime,
	// landing exactly on the target when the step would reach or pass it.

	public static float EaseFloat(float current, float target, float multiplier, float linear)
	{
		float difference = target - current;
		if (difference == 0) return target;
		float step = (difference * multiplier + Mathf.Sign(difference) * linear) * Time.deltaTime;
		if (Mathf.Abs(step) >= Mathf.Abs(difference)) return target;
		return current + step;
	}

	public static Vector2 EaseVector2(Vector2 current, Vector2 target, float multiplier, float linear)
	{
		return EaseVector3(current, target, multiplier, linear, Time.deltaTime);
	}

	public static Vector3 EaseVector3(Vector3 current, Vector3 target, float multiplier, float linear, float deltaTime)
	{
		Vector3 difference = target - current;
		float distance = difference.magnitude;
		if (distance == 0) return target;
		float step = (distance * multiplier + linear) * deltaTime;
		if (step >= distance) return target;
		return current + difference / distance * step;
	}

	public static Quaternion EaseQuaternion(Quaternion current, Quaternion target, float multiplier, float linear)
	{
		float angle = Quaternion.Angle(current, target);
		if (angle == 0) return target;
		float step = (angle * multiplier + linear) * Time.deltaTime;
		if (step >= angle) return target;
		return Quaternion.RotateTowards(current, target, step);
	}

	/// <summary>
	/// Degrees from a to b, positive when that rotation is counter-clockwise about normal.
	/// </summary>
	public static float SignedAngleBetween(Vector3 a, Vector3 b, Vector3 normal)
	{
		float angle = Vector3.Angle(a, b);
		if (Vector3.Dot(normal, Vector3.Cross(a, b)) < 0) return -angle;
		return angle;
	}

	// === GRID

	/// <summary>
	/// Covers every true cell of grid[x, y] with non-overlapping rectangles in cell units, taking
	/// the biggest all-true rectangle left each time. Rect x, y is the lower-left cell.
	/// </summary>
	public static List<Rect> FillGridWithBiggestRects(bool[,] grid)
	{
		int width = grid.GetLength(0);
		int height = grid.GetLength(1);
		bool[,] left = (bool[,])grid.Clone();
		List<Rect> rects = new List<Rect>();

		int[] columnHeights = new int[width];
		while (true) {
			// Largest rectangle: for each row as the top, the columns of free cells reaching down
			// form a histogram whose biggest rectangle is found with a stack.
			int bestArea = 0, bestX = 0, bestY = 0, bestW = 0, bestH = 0;
			for (int x = 0; x < width; x++) columnHeights[x] = 0;

			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					columnHeights[x] = left[x, y] ? columnHeights[x] + 1 : 0;
				}

				Stack<int> stack = new Stack<int>();
				for (int x = 0; x <= width; x++) {
					int h = (x == width) ? 0 : columnHeights[x];
					while (stack.Count > 0 && columnHeights[stack.Peek()] >= h) {
						int rectH = columnHeights[stack.Pop()];
						int startX = (stack.Count == 0) ? 0 : stack.Peek() + 1;
						int rectW = x - startX;
						if (rectH * rectW > bestArea) {
							bestArea = rectH * rectW;
							bestX = startX;
							bestY = y - rectH + 1;
							bestW = rectW;
							bestH = rectH;
						}
					}
					stack.Push(x);
				}
			}

			if (bestArea == 0) break;

			rects.Add(new Rect(bestX, bestY, bestW, bestH));
			for (int x = bestX; x < bestX + bestW; x++) {
				for (int y = bestY; y < bestY + bestH; y++) {
					left[x, y] = false;
				}
			}
		}
		return rects;
	}

	// === TEXT

	/// <summary>
	/// Splits at separator only outside single or double quotes; the quotes stay in the pieces.
	/// </summary>
	public static string[] SplitExceptQuotes(char separator, string text, bool removeEmpty)
	{
		List<string> pieces = new List<string>();
		bool inSQuote = false;
		bool inDQuote = false;
		int pieceStart = 0;
		for (int i = 0; i < text.Length; i++) {
			if (text[i] == '\'' && !inDQuote) inSQuote = !inSQuote;
			if (text[i] == '\"' && !inSQuote) inDQuote = !inDQuote;

			if (text[i] == separator && !inSQuote && !inDQuote) {
				pieces.Add(text.Substring(pieceStart, i - pieceStart));
				pieceStart = i + 1;
			}
		}
		pieces.Add(text.Substring(pieceStart));

		if (removeEmpty) pieces.RemoveAll(p => p.Length == 0);
		return pieces.ToArray();
	}

	/// <summary>
	/// Removes one pair of matching outer quotes (" or '), if there is one.
	/// </summary>
	public static string RemoveOutterQuotes(string text)
	{
		if (text.Length >= 2 && (text[0] == '\"' || text[0] == '\'') && text[text.Length - 1] == text[0]) {
			return text.Substring(1, text.Length - 2);
		}
		return text;
	}

	/// <summary>
	/// Removes every c that is outside single or double quotes.
	/// </summary>
	public static string RemoveExceptQuotes(char c, string text)
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder(text.Length);
		bool inSQuote = false;
		bool inDQuote = false;
		for (int i = 0; i < text.Length; i++) {
			if (text[i] == '\'' && !inDQuote) inSQuote = !inSQuote;
			if (text[i] == '\"' && !inSQuote) inDQuote = !inDQuote;

			if (text[i] != c || inSQuote || inDQuote) result.Append(text[i]);
		}
		return result.ToString();
	}

	/// <summary>
	/// Fisher-Yates shuffle with the engine's random numbers.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--) {
			int j = Random.Range(0, i + 1);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}
}
