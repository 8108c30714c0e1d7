/*
 * Static UI helpers: one shifts a RectTransform by an offset, one detects a single exact screen
 * resolution, and two format integer times as text with two decimals.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ViewHelper
{
	// ===============================================================
	// DEFINE
	// ===============================================================
	// iPhone X用のオフセット値
	public static int IPHONE_X_OFFSET_X = 0;
	public static int IPHONE_X_OFFSET_Y = -25;
	public static int IPHONE_X_TOP_OFFSET_Y = -44;
	public static int IPHONE_X_BOTTOM_OFFSET_Y = 70;
	

	/// <summary>
	/// UIの座標を移動する
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="x"></param>
	/// <param name="y"></param>
	public static void MoveRectTransform(GameObject obj, float x, float y)
	{
		RectTransform rect = obj.GetComponent<RectTransform>();
		Vector2 position = rect.anchoredPosition;
		// The offset is added to the current anchoredPosition, so repeated calls accumulate; obj
		// must have a RectTransform.
		position.x += x;
		position.y += y;
		rect.anchoredPosition = position;
	}

	/// <summary>
	/// iPhone Xのスクリーンサイズにマッチしているか
	/// </summary>
	/// <returns></returns>
	public static bool IsMatchedIPhoneXScreenSize()
	{
		// Exact pixel match in portrait only; the landscape size 2436x1125 returns false.
		return Screen.width == 1125 && Screen.height == 2436;
	}

	public static string FormatRecord(int record)
	{
		// Integer division runs before FloorToInt, treating record as thousandths and dropping the
		// last digit: 12345 gives "12.34", and 1005 gives "1.00".
		return string.Format("{0:D1}.{1:D2}", Mathf.FloorToInt(record / 1000), Mathf.FloorToInt(record % 1000 / 10));
	}

	public static string FormatLeaderboardRecord(long record)
	{
		// Treats record as hundredths: 1234 gives "12.34", and D2 pads 1205 to "12.05".
		return string.Format("{0:D1}.{1:D2}", Mathf.FloorToInt(record / 100L), Mathf.FloorToInt(record % 100L));
	}
}
