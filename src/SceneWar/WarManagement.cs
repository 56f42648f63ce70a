/*
 * Sets up the war stage: builds the map, waits 0.3 seconds so the cursor is not broken, then
 * starts Holder.Proc.
 */
using Game;
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace SceneWar {
  public class WarManagement {
    public static async UniTask Init() {
      StageMapBuild.Build(false);

      // しばらく待機しないとカーソルが壊れる
      TimeSpan span = TimeSpan.FromSeconds(0.3f);
      CancellationToken ct = new();
      await UniTask.Delay(span, cancellationToken: ct);

      Holder.Proc.StartProc();
    }
  }
}
