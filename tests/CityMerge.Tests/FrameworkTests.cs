using System.Collections.Generic;
using System.Linq;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Common;
using BrataRen.Framework.Context;
using BrataRen.Framework.DataBinding.Core;
using BrataRen.Framework.DataBinding.UnityComponents;
using BrataRen.Framework.Event;
using BrataRen.Framework.Factory;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Logger.Plugin;
using BrataRen.Framework.Math;
using BrataRen.Framework.Threading;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using DataContext = BrataRen.Framework.DataBinding.Core.Context;

namespace CityMerge.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void LoggerWritesEnabledLevelsThroughItsPluginsAndFollowsRules()
        {
            // The plugin container is global and keeps its plugins across tests, so a TestPlugin
            // is added only when none is registered. Adding a second one throws ArgumentException,
            // as checked below.
            PluginContainer plugins = GGLogger.GetPluginContainer();
            if (!plugins.HasPlugin<TestPlugin>()) plugins.AddPlugin(new TestPlugin());
            var collected = plugins.GetPlugin<TestPlugin>();
            // A writer for the name shop.items; the filter rules below match writers by this
            // dotted name.
            LogWriter log = GGLogger.GetLogWriter("shop.items");

            log.Info("opened");
            // Peek shows the last message the plugin collected, so an unchanged result means the
            // call wrote nothing. Verbose is not written for this writer before a rule enables it.
            Assert.Equal("opened", collected.Peek().message);
            log.Verbose("hidden");
            Assert.Equal("opened", collected.Peek().message);

            // This rule turns info and verbose off for shop.items, so the info message is dropped.
            // The next rule turns verbose on for every writer name.
            GGLogger.SetFilterRule("shop.items.info|verbose=false");
            log.Info("dropped");
            Assert.Equal("opened", collected.Peek().message);
            GGLogger.SetFilterRule("*.verbose=true");
            GGLogger.GetLogWriter("other").Verbose("now shown");
            Assert.Equal("now shown", collected.Peek().message);
            // A rule with the value maybe throws rather than being skipped.
            Assert.Throws<System.Exception>(() => LoggerRuleProcessor.GetAffectedLogLevelsByRule("shop.items=maybe", "shop.items"));
            Assert.Throws<System.ArgumentException>(() => plugins.AddPlugin(new TestPlugin()));
            GGLogger.SetFilterRule("*.=true");
        }

        /// <summary>
        /// Makes an inactive child of parent with a RectTransform, the given component and a
        /// binding on path, plus one empty child; for an ActiveBinding the test later reads that
        /// child's active state. The GameObject constructor already adds the RectTransform, so it
        /// is not added a second time when TComponent is RectTransform.
        /// </summary>
        private static GameObject Bound<TComponent, TBinding>(GameObject parent, string path)
            where TComponent : Component where TBinding : ComponentBinding
        {
            var go = new GameObject(path, typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(parent.transform);
            if (typeof(TComponent) != typeof(RectTransform)) go.AddComponent<TComponent>();
            go.AddComponent<TBinding>().path = path;
            new GameObject("child").transform.SetParent(go.transform);
            return go;
        }

        [Fact]
        public void ValuesSetOnAContextReachTheBoundComponents()
        {
            Game.Start();
            // The context is registered under the id ui-test, which the root's ContextComponent
            // names. With root path shop, a binding path such as gold reads the value at
            // shop.gold.
            var context = new DataContext("ui-test");
            ContextManager.Inst.RegisterContext(context);
            var root = new GameObject("Panel");
            root.SetActive(false);
            root.AddComponent<ContextComponent>().targetContextId = "ui-test";
            root.AddComponent<RootPathComponent>().rootPath = "shop";
            GameObject text = Bound<Text, TextBinding>(root, "gold");
            GameObject image = Bound<Image, ImageBinding>(root, "icon");
            GameObject fill = Bound<Image, ProgressBinding>(root, "progress");
            GameObject toggle = Bound<Toggle, ToggleBinding>(root, "sound");
            GameObject active = Bound<RectTransform, ActiveBinding>(root, "badge");
            // The list item template stays inactive and holds one Text bound to name. For each id
            // in the list value, the list builds an item whose name reads shop.<id>.name, as the
            // Farm and Mill checks show.
            var template = new GameObject("item");
            template.SetActive(false);
            var item = template.AddComponent<ListItemComponentBinding>();
            Bound<Text, TextBinding>(template, "name").SetActive(true);
            // The list binding puts its items under content, which holds a LayoutGroup.
            GameObject list = Bound<ScrollRect, ListComponentBinding>(root, "items");
            var content = new GameObject("content");
            content.AddComponent<LayoutGroup>();
            content.transform.SetParent(list.transform);
            list.GetComponent<ListComponentBinding>().prefab = item;
            list.GetComponent<ListComponentBinding>().scrollContent = content.transform;
            GameObject label = Bound<TMPro.TextMeshProUGUI, TextMeshProBinding>(root, "label");
            var labelContainer = new GameObject("labelContainer");
            // The label's value is itself a path: its text shows the value found there, and its
            // container is hidden while that path holds nothing.
            label.GetComponent<TextMeshProBinding>().container = labelContainer.transform;
            label.GetComponent<TextMeshProBinding>().formatString = "@{0}";
            // A binding under another binding takes that binding's context.
            GameObject outer = Bound<Text, TextBinding>(new GameObject("Lone"), "shop.title");
            outer.GetComponent<TextBinding>().ComponentContext = context;
            GameObject inner = Bound<Text, TextBinding>(outer, "shop.gold");
            // Everything is activated only after all fields are set, and then one frame runs so
            // the bindings start.
            foreach (GameObject go in new[] { text, image, fill, toggle, active, list, label, root, outer, inner }) go.SetActive(true);
            Player.Run(0.1f);

            // A value set with a WorldType is stored under the path with the land's name added,
            // shop.gold.Second. It leaves shop.gold itself untouched, so the bound text shows 75,
            // not 120.
            context.SetValue("shop.gold", "120", WorldType.Second);
            context.SetValue("shop.gold", "75");
            // The @ value is loaded as a sprite resource, and the image ends up with the sprite
            // named coin.
            context.SetValue("shop.icon", "@Sprites/coin");
            context.SetValue("shop.progress", 0.25f);
            context.SetValue("shop.sound", true);
            context.SetValue("shop.badge", false);
            context.SetValue("shop.farm.name", "Farm");
            context.SetValue("shop.mill.name", "Mill");
            context.SetValue("shop.items", "farm,mill");
            Player.Run(0.1f);

            Assert.Equal("75", text.GetComponent<Text>().text);
            Assert.Equal("120", context.GetValue<string>("shop.gold.Second"));
            Assert.Equal("coin", image.GetComponent<Image>().sprite.name);
            Assert.Equal(0.25f, fill.GetComponent<Image>().fillAmount);
            Assert.True(toggle.GetComponent<Toggle>().isOn);
            // An ActiveBinding set to false deactivates the child that Bound made.
            Assert.False(active.transform.GetChild(0).gameObject.activeSelf);
            Assert.Equal(new[] { "Farm", "Mill" }, content.GetComponentsInChildren<Text>().Select(t => t.text));
            Assert.Equal("75", inner.GetComponent<Text>().text);

            // An emptied list is built again from the same paths; a label whose path led nowhere shows again.
            context.SetValue("shop.items", "");
            context.SetValue("shop.label", "shop.none");
            Player.Run(0.1f);
            Assert.Empty(content.GetComponentsInChildren<Text>());
            Assert.False(labelContainer.activeSelf);
            context.SetValue("shop.items", "farm,mill");
            context.SetValue("shop.label", "shop.farm.name");
            Player.Run(0.1f);
            Assert.Equal(new[] { "Farm", "Mill" }, content.GetComponentsInChildren<Text>().Select(t => t.text));
            Assert.True(labelContainer.activeSelf);
            Assert.Equal("Farm", label.GetComponent<TMPro.TextMeshProUGUI>().text);
            ContextManager.Inst.DeregisterContext("ui-test");
        }

        [Fact]
        public void PoolingSystemPrefillsItsPoolsAndHandsOutInactiveObjects()
        {
            Game.Start();
            // The pool provider is loaded as the PoolingSystem resource and started by hand, which
            // fills its pools.
            var pools = Resources.Load<BrataRen.Framework.Pooling.PoolProvider>("PoolingSystem");
            pools.Start();
            // Handed-out objects are active and parented under Effect_pool. While the first is
            // still active, the second request gets another object; once the first is deactivated,
            // the same one comes back. An unknown pool name gives null.
            GameObject first = pools.RequestGameObject("mergeFX");
            Assert.True(first.activeSelf);
            Assert.Equal("Effect_pool", first.transform.parent.name);
            GameObject second = pools.RequestGameObject("mergeFX");
            Assert.NotSame(first, second);
            first.SetActive(false);
            Assert.Same(first, pools.RequestGameObject("mergeFX"));
            Assert.Null(pools.RequestGameObject("unknownFX"));
        }

        [Fact]
        public void ContextBuilderFillsNamedContexts()
        {
            // The second PutData for app keeps city. Opening services again adds retries beside it
            // rather than replacing the context.
            ContextBuilder.Create().BeginContext("services").PutData("app", "city").PutData("app", "other").EndContext()
                .BeginContext("services").PutData("retries", 3).EndContext();
            // The builder's data lands in the shared Context instance, and a key that was never
            // put gives null.
            BrataRen.Framework.Context.Context context = BrataRen.Framework.Context.Context.GetInstance();
            Assert.Equal("city", context.GetData("services", "app"));
            Assert.Equal(3, context.GetData("services", "retries"));
            Assert.Null(context.GetData("services", "missing"));
        }

        private class Ping : EventBase { public Ping() : base("ping") { } }

        [Fact]
        public void EventsReachTheQueuesRegisteredForTheirName()
        {
            // Only queues registered under ping receive a Ping. With no handler, both events stay
            // pending until GetAll takes them all, which empties the queue.
            EventQueue queue = EventDispatcher.Register("ping");
            EventQueue other = EventDispatcher.Register("pong");
            EventDispatcher.Dispatch(new Ping());
            EventDispatcher.Dispatch(new Ping());
            Assert.Equal(2, queue.GetAll().Length);
            Assert.Equal(0, queue.pendingCount);
            Assert.Equal(0, other.pendingCount);

            EventBase handled = null;
            // With a handler attached, a dispatched event is passed to it as the same object.
            queue.OnEvent += (q, e) => handled = e;
            var ping = new Ping();
            EventDispatcher.Dispatch(ping);
            Assert.Same(ping, handled);
            // A queue's handler may register another queue for the event it is handed; that one gets the next.
            EventQueue later = null;
            // The ?? operator makes this handler register the new queue only once, on its first
            // call. That registering dispatch does not reach the new queue, so after the next
            // dispatch the queue holds exactly one event.
            queue.OnEvent += (q, e) => later = later ?? EventDispatcher.Register("ping");
            EventDispatcher.Dispatch(new Ping());
            EventDispatcher.Dispatch(ping);
            Assert.Equal(1, later.pendingCount);
            // The dispatcher is static, so every queue registered here is unregistered again.
            EventDispatcher.Unregister(queue);
            EventDispatcher.Unregister(later);
            EventDispatcher.Unregister(other);
        }

        /// <summary>
        /// A singleton whose key is whatever the test sets, so two instances can share one key.
        /// </summary>
        private class Named : ISingletonInstance
        {
            public string key;
            public string GetSingletonKey() { return key; }
        }

        /// <summary>
        /// Hands the factory a fixed list; Init does nothing.
        /// </summary>
        private class Initializer : IFactoryInitalizer<ISingletonInstance>
        {
            public List<ISingletonInstance> items = new List<ISingletonInstance>();
            public void Init() { }
            public List<ISingletonInstance> GetAllData() { return items; }
        }

        [Fact]
        public void SingletonFactoryKeepsTheFirstInstanceOfEachKey()
        {
            var first = new Named { key = "audio" };
            var init = new Initializer { items = { first, new Named { key = "audio" }, new Named { key = "ads" } } };
            var factory = new SingletonFactory(init);
            // Of the two audio instances the first is kept and the second dropped, leaving two
            // entries, audio and ads.
            Assert.True(factory.Init(true));
            Assert.Same(first, factory.Get("audio"));
            Assert.Equal(2, factory.Count());

            // The container is global, so it is cleared before and after. Registering a second
            // factory under the same name, with false as the last argument, is refused and the
            // first one stays.
            FactoryContainer.Clear();
            Assert.True(FactoryContainer.Register("singletons", factory));
            Assert.False(FactoryContainer.Register("singletons", new SingletonFactory(init), false));
            Assert.Same(factory, FactoryContainer.Get("singletons"));
            FactoryContainer.Clear();
        }

        [Fact]
        public void CrypterRoundTripsTextAndGivesEmptyForEmpty()
        {
            var crypter = new Crypter("000102030405060708090a0b0c0d0e0f", new byte[16]);
            string secret = crypter.encrypt("gold=120");
            Assert.NotEqual("gold=120", secret);
            Assert.Equal("gold=120", crypter.decrypt(secret));
            // Text of only whitespace encrypts to an empty string, and null decrypts to one,
            // instead of either call throwing.
            Assert.Equal(string.Empty, crypter.encrypt(" "));
            Assert.Equal(string.Empty, crypter.decrypt(null));
        }

        [Fact]
        public void IsoTransformTurnsCartesianIntoIsometricAndBack()
        {
            var iso = new IsoTransform(1f, 30f);
            Assert.Equal(new Vector2(4, 1), iso.cartToIso(new Vector2(1, 3)));
            Assert.Equal(new Vector2(1, 3), iso.isoToCart(new Vector2(4, 1)));
        }

        [Fact]
        public void KeyValueContainerKeepsTheFirstValueUnlessToldToReplaceIt()
        {
            var container = new KeyValueContainer<string, int>();
            // Put without the third argument leaves an existing key's value as it is; passing true
            // replaces it.
            container.Put("a", 1);
            container.Put("a", 2);
            Assert.Equal(1, container.Get("a"));
            container.Put("a", 3, true);
            Assert.Equal(3, container.Get("a"));
            container.Remove("a");
            Assert.False(container.Contains("a"));
        }

        [Fact]
        public void ConcurrentQueueHandsOutInTheOrderPut()
        {
            // InitFromArray queues the array's items in array order, ahead of anything enqueued
            // later.
            var queue = BrataRen.Framework.Collections.Concurrent.ConcurrentQueue<int>.InitFromArray(new[] { 1, 2 });
            queue.Enqueue(3);
            Assert.Equal(1, queue.Dequeue());
            Assert.Equal(new[] { 2, 3 }, queue.CopyToArray());
        }

        [Fact]
        public void ThreadUtilsRunsTheActionOnAThread()
        {
            int ran = 0;
            // Join waits for the thread to end, so ran is read only after the action has set it.
            ThreadUtils.runOnThread(() => ran = 1).Join();
            Assert.Equal(1, ran);
        }
    }
}
