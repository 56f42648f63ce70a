/*
 * Colours map tiles to mark candidates in the war scene, through the tile-mark component on the
 * shared tilemap. Each ShowList call first clears earlier colours, so only one highlight set shows
 * at a time. The public wrappers differ only in colour and in whether a varying alpha is used.
 */
using Cysharp.Threading.Tasks;
using Game;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 地面のハイライト表示のための
/// </summary>
namespace SceneWar {
  public class UtilLandHighlight {
    private static Color s_colorUnitCandidate = new(1f, 1f, 1f, 0.5f);
    private static Color s_colorMoveCandidate = new(1f, 1f, 0f, 0.8f);

    private static Color s_colorActionRangeCandidate = new(1f, 0f, 0f, 0.5f);

    private static Color s_colorActionAreaCandidate = new(1f, 1f, 0f, 1f);

    public static void ShowListUnit(List<Vector2Int> list) {
      ShowList(list, s_colorUnitCandidate, 0f, 0.8f);
    }

    public static void ShowListMove(List<Vector2Int> list) {
      ShowList(list, s_colorMoveCandidate);
    }

    public static void ShowListRange(List<Vector2Int> list) {
      Reset();
      ShowList(list, s_colorActionRangeCandidate);
    }

    public static void ShowListArea(List<Vector2Int> list) {
      Reset();
      ShowList(list, s_colorActionAreaCandidate);
    }

    public static void ShowList(List<Vector2Int> list, Color color) {
      ShowList(list, color, -1f, 1f);
    }

    /// <summary>
    /// A negative alphaBase selects the fixed-colour overload; otherwise alphaBase and alphaChange
    /// go to the alpha-varying overload, as ShowListUnit does with 0 and 0.8.
    /// </summary>
    public static void ShowList(List<Vector2Int> list, Color color, float alphaBase, float alphaChange) {
      UIStageTileMark uiStageTileMark = Holder.UITilemap.GetComponent<UIStageTileMark>();
      uiStageTileMark.ResetColor();

      foreach (Vector2Int point in list) {
        if (alphaBase < 0f) {
          uiStageTileMark.SetColor(point.x, point.y, color);
        }
        else {
          uiStageTileMark.SetColor(point.x, point.y, color, alphaBase, alphaChange);
        }
      }
    }

    public static void Reset() {
      UIStageTileMark uiStageTileMark = Holder.UITilemap.GetComponent<UIStageTileMark>();
      uiStageTileMark.ResetColor();
    }
  }
}
