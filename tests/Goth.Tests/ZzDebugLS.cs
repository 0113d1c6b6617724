using System.Collections.Generic;
using CoreFramework;
using Xunit;
using UnityEngine;
namespace Goth.Tests {
    public class ZzDebugLS {
        [Fact]
        public void Dbg() {
            TestScene.Reset();
            TestScene.StartGame();
            var d = (GlobalDirector.Service<DialogService>() as GothDialogService).PushSpecialOfferDialog(null, false);
            var map = (Dictionary<IAPType, string>)TestScene.Get(d, "m_ItemTypeToNameMap");
            Assert.Fail("MAP " + string.Join(",", map.Keys) + " / " + IAPData.LootBoxItemToIAP(LootBoxData.LootBoxItem.Grind) + " " + map.ContainsKey(IAPType.Grind));
        }
    }
}
