/*
 * Adds a "Homebrewery?" selection to the Skrit NPC's dialog, leading to a custom shop branch. That
 * branch is served by a ScriptableShopkeep whose single item table Restock refills from the
 * selected ContentPack. Packs are held in a ring of previous, current and next indices. W and S
 * move through that ring, A and D page by 32 items, and ChangeSort cycles four orders. Update
 * swaps the shopkeep on Skrit's dialog data between the game's own shopkeep and this one,
 * depending on which dialog is shown. SpriteManager runs item icon jobs one per frame, emptying a
 * delayed priority queue before a lazy one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content;
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Enums;
using UnityEngine;
using UnityEngine.UI;

namespace Homebrewery.Code.Component
{
    internal sealed class Shop : MonoBehaviour
    {
        internal ScriptableDialogData? _dialogData_Skrit;

        internal Sprite? _icon;

        /// <summary>
        /// Index into _sortTypes, kept between 0 and 3 by ChangeSort.
        /// </summary>
        private int _sortTypeIndex;

        /// <summary>
        /// The shopkeep that Skrit's dialog data carries at load. Update puts it back whenever a
        /// non-shop dialog is shown.
        /// </summary>
        internal ScriptableShopkeep? _skritGamble;

        internal ScriptableShopkeep? _shopkeep;

        internal DialogBranch? _shopBranch;

        internal Dialog? _shopDialog;

        /// <summary>
        /// These three flags record whether the current pack has gear, consumable or trade items.
        /// Restock refreshes them, and ActiveTabRestore and Update read them.
        /// </summary>
        internal bool _someGear = true;

        internal bool _someCons = true;

        internal bool _someTrad = true;

        /// <summary>
        /// Seconds between repeated shop key actions, set from config in Awake. _inputcooldown
        /// counts down to zero before ShopControls runs.
        /// </summary>
        internal float _inputdelay = 0.25f;

        internal float _inputcooldown = 1f;

        internal static Shop? _current;

        /// <summary>
        /// Order matches the sort button text: index 0 is the default "Sort:Mod&gt;Index&gt;Name".
        /// </summary>
        private static readonly SortType[] _sortTypes = new[]
        {
            SortType.ByModThenSortIndexThenName, SortType.ByTypeThenName, SortType.BySortIndexThenName, SortType.ByName
        };

        /// <summary>
        /// Set from the number of mods with items. If that is zero, Awake stops before the modulo
        /// and the shop option is not added.
        /// </summary>
        private int _contentPacksCount = 1;

        /// <summary>
        /// Positions in ContentLoader._modsWithItems, moved together by NextModShop and PrevModShop
        /// so they stay adjacent in the ring.
        /// </summary>
        internal int _modShopNextInd = 1;

        internal int _modShopNowInd;

        internal int _modShopPrevInd = -1;

        private ContentPack? _modShopNext;

        private ContentPack? _modShopNow;

        private ContentPack? _modShopPrev;

        /// <summary>
        /// Used as the sort selection's caption when MakeDialog builds it; later changes are
        /// written to the on-screen button text.
        /// </summary>
        private string _sortButtonText = "Sort:Mod>Index>Name";

        internal ShopTab _tab;
        /// <summary>
        /// First item index of the current page, moved in steps of 32.
        /// </summary>
        internal int _startIndex;


        internal static DialogManager _dm => DialogManager._current;

        /// <summary>
        /// MakeShopkeep must run before the item table is written, and MakeDialog must run before
        /// AddShopOption, which appends _shopBranch.
        /// </summary>
        internal void Awake()
        {
            _current = this;

            _shopkeep = ScriptableObject.CreateInstance<ScriptableShopkeep>();
            _dialogData_Skrit = Resources.Load<ScriptableDialogData>("_prefab/_entity/_npc/_skrit/dialogdata_skrit");
            _skritGamble = _dialogData_Skrit._scriptableShopkeep;


            _icon = Resources.Load<Sprite>("_graphic/_ui/_currencyBagIco");
            MakeShopkeep();
            MakeDialog();

            _contentPacksCount = ContentLoader._current._modsWithItems.Count;
            if (_contentPacksCount == 0)
            {
                return;
            }
            // Adding the count before the modulo keeps the left side non-negative, since C# %
            // keeps the sign of the dividend. Example with 3 packs and current 0: previous is (0 +
            // 3 - 1) % 3 = 2 and next is (0 + 3 + 1) % 3 = 1. With 1 pack, all three indices are
            // 0.
            _modShopPrevInd = (_modShopNowInd + _contentPacksCount - 1) % _contentPacksCount;
            _modShopNextInd = (_modShopNowInd + _contentPacksCount + 1) % _contentPacksCount;
            ModShopPrev = ContentLoader._current._modsWithItems[_modShopPrevInd];
            ModShopNow = ContentLoader._current._modsWithItems[0];
            ModShopNext = ContentLoader._current._modsWithItems[_modShopNextInd];

            // Fills the first page of gear from the first pack before the shop is ever opened.
            _shopkeep._shopkeepItemTables[0]._shopkeepItems = ModShopNow.GetShopkeepItems(ShopTab.Gear, 0);


            _inputdelay = MainConfig._current._shopInputDelay.Value;
            _inputcooldown = _inputdelay;


            AddShopOption(_dialogData_Skrit);
        }

        /// <summary>
        /// The new selection points at the current branch count, which is the index the shop branch
        /// gets when appended below. It goes at the end of the first dialog of branch 0. Calling
        /// this again on the same data adds another selection and another copy of the branch.
        /// </summary>
        internal void AddShopOption(ScriptableDialogData dd)
        {
            string selectionCaption = HB.EasterEggChance(10) ? "Hgamblingery?" : "Homebrewery?";
            int length1 = dd._dialogBranches.Length;
            DialogSelection HB_sel = new DialogSelection
            {
                _selectionCaption = selectionCaption, _selectionIcon = _icon, _setDialogIndex = length1
            };
            int length2 = dd._dialogBranches[0].dialogs[0]._dialogSelections.Length;
            Array.Resize(ref dd._dialogBranches[0].dialogs[0]._dialogSelections, length2 + 1);
            dd._dialogBranches[0].dialogs[0]._dialogSelections[length2] = HB_sel;
            int length3 = dd._dialogBranches.Length;
            Array.Resize(ref dd._dialogBranches, length3 + 1);
            dd._dialogBranches[length3] = _shopBranch!;
        }

        internal void MakeShopkeep()
        {
            _shopkeep!.name = "HomebreweryShopkeep";
            _shopkeep._shopName = "All Items";
            // One table with level requirement 1 and no items; Restock fills _shopkeepItems later.
            ShopkeepItemTable shopkeepItemTable = new ShopkeepItemTable
            {
                _shopkeepTableTag = "HomebreweryShopkeepItemTable",
                _levelRequirement = 1,
                _shopkeepItems = Array.Empty<ShopkeepItem>()
            };
            _shopkeep._shopkeepItemTables = new[] { shopkeepItemTable };
            _shopkeep._shopkeepType = ShopKeeperType.Simple;
        }

        internal void MakeDialog()
        {
            // All six selections use dialog index -1 rather than leading to another branch; the
            // shop's own controls handle paging and source changes.
            DialogSelection dialogSelection_Exit = new DialogSelection
            {
                _selectionCaption = "Thanks!",
                _setDialogIndex = -1,
                _selectionIcon = HB.Sprites["ExitIco"]
            };
            DialogSelection dialogSelection_Next = new DialogSelection
            {
                _selectionCaption = "Next Page ->",
                _setDialogIndex = -1,
                _selectionIcon = HB.Sprites["NextIco"]
            };
            DialogSelection dialogSelection_Previous = new DialogSelection
            {
                _selectionCaption = "<- Previous Page",
                _setDialogIndex = -1,
                _selectionIcon = HB.Sprites["PreviousIco"]
            };
            DialogSelection dialogSelection_NextShop = new DialogSelection
            {
                _selectionCaption = "Next Source ->",
                _setDialogIndex = -1,
                _selectionIcon = HB.Sprites["NextIco"]
            };
            DialogSelection dialogSelection_PreviousShop = new DialogSelection
            {
                _selectionCaption = "<- Previous Source",
                _setDialogIndex = -1,
                _selectionIcon = HB.Sprites["PreviousIco"]
            };
            DialogSelection dialogSelection_Sort = new DialogSelection
            {
                _selectionCaption = _sortButtonText,
                _setDialogIndex = -1,
                _selectionIcon = HB.Sprites["SortIco"]
            };

            // The key "#HB" marks this dialog; Update, ActiveTabRestore and TabChange compare
            // against it, ignoring case.
            Dialog dialog = new Dialog
            {
                _dialogKey = "#HB",
                _altInputs = new[] { "..." },
                _dialogUI = DialogUIPrompt.Shop,
                _dialogSelections = new[]
                {
                    dialogSelection_Exit, dialogSelection_Next, dialogSelection_Previous, dialogSelection_NextShop,
                    dialogSelection_PreviousShop, dialogSelection_Sort
                }
            };
            _shopDialog = dialog;
            _shopBranch = new DialogBranch { _dialogIndexTag = "Dialog Branch Index - HomebreweryShopDialogBranch", dialogs = new[] { _shopDialog } };
        }

        private SortType _sortType => _sortTypes[_sortTypeIndex];

        /// <summary>
        /// Example: from index 3 (ByName) it wraps to 0 (ByModThenSortIndexThenName). The list then
        /// restarts at the first page.
        /// </summary>
        internal void ChangeSort()
        {
            _sortTypeIndex++;

            if (_sortTypeIndex > 3)
            {
                _sortTypeIndex = 0;
            }

            ChangeSortButtonText();

            _startIndex = 0;
            Restock();
        }

        internal void ChangeSortButtonText()
        {
            switch (_sortType)
            {
                case SortType.ByName:
                    _sortButtonText = "Sort:Name";
                    break;
                case SortType.BySortIndexThenName:
                    _sortButtonText = "Sort:Index>Name";
                    break;
                case SortType.ByTypeThenName:
                    _sortButtonText = "Sort:Type>Name";
                    break;
                case SortType.ByModThenSortIndexThenName:
                    _sortButtonText = "Sort:Mod>Index>Name";
                    break;
            }

            // Assumes the dialog manager shows at least six selection buttons, with a Text under
            // the sixth.
            Text buttonText = _dm._selectionButtons[5].gameObject.GetComponentInChildren<Text>();
            buttonText.text = _sortButtonText;
        }

        internal ContentPack ModShopNow
        {
            get => _modShopNow ??
                   throw new InvalidOperationException("ModShopNow wasn't initialised!");
            set => _modShopNow = value;
        }

        internal ContentPack ModShopNext
        {
            get =>
                _modShopNext ??
                throw new InvalidOperationException("ModShopNext wasn't initialised!");
            set => _modShopNext = value;
        }

        internal ContentPack ModShopPrev
        {
            get =>
                _modShopPrev ??
                throw new InvalidOperationException("ModShopPrev wasn't initialised!");
            set => _modShopPrev = value;
        }

        /// <summary>
        /// Every index moves forward by one around the ring. Example with 3 packs: current 2
        /// becomes (2 + 3 + 1) % 3 = 0.
        /// </summary>
        internal void NextModShop()
        {
            _modShopNowInd = (_modShopNowInd + _contentPacksCount + 1) % _contentPacksCount;
            _modShopNextInd = (_modShopNextInd + _contentPacksCount + 1) % _contentPacksCount;
            _modShopPrevInd = (_modShopPrevInd + _contentPacksCount + 1) % _contentPacksCount;

            ModShopChanged();
        }

        /// <summary>
        /// Same ring step backwards. Example with 3 packs: current 0 becomes (0 + 3 - 1) % 3 = 2.
        /// </summary>
        internal void PrevModShop()
        {
            _modShopNowInd = (_modShopNowInd + _contentPacksCount - 1) % _contentPacksCount;
            _modShopNextInd = (_modShopNextInd + _contentPacksCount - 1) % _contentPacksCount;
            _modShopPrevInd = (_modShopPrevInd + _contentPacksCount - 1) % _contentPacksCount;

            ModShopChanged();
        }

        /// <summary>
        /// Updates the three pack references first, because ShopText and the shop name read them,
        /// then refills the list. _startIndex is kept as it is.
        /// </summary>
        internal void ModShopChanged()
        {
            ModShopNow = ContentLoader._current._modsWithItems[_modShopNowInd];
            ModShopNext = ContentLoader._current._modsWithItems[_modShopNextInd];
            ModShopPrev = ContentLoader._current._modsWithItems[_modShopPrevInd];
            _dm._dialogTextField.text = ShopText();

            _shopkeep!._shopName = ModShopNow.ShopName;
            Restock();
        }

        /// <summary>
        /// The new start index goes unchanged through Restock into GetShopkeepItems.
        /// </summary>
        internal void NextPage()
        {
            _startIndex += 32;
            Restock();
        }

        internal void PrevPage()
        {
            _startIndex -= 32;
            Restock();
        }

        internal bool _someAny => _someGear || _someCons || _someTrad;

        /// <summary>
        /// The Money tab is left as it is. For other tabs the availability flags are refreshed, the
        /// pack is sorted, and the current page is written into the shopkeep's only table. The
        /// NPC's vendor list is then cleared and rebuilt by a coroutine that runs on this
        /// component.
        /// </summary>
        internal void Restock()
        {
            if (_tab is ShopTab.Money)
            {
                return;
            }

            _someGear = ModShopNow.AnyGear();
            _someCons = ModShopNow.AnyCons();
            _someTrad = ModShopNow.AnyTrad();


            ModShopNow.SortItems(_sortType);
            _shopkeep!._shopkeepItemTables[0]._shopkeepItems = ModShopNow.GetShopkeepItems(_tab, _startIndex);


            ShopkeepManager._current._shopKeepNPC._vendorItems.Clear();
            StartCoroutine(ShopkeepManager._current._shopKeepNPC.Reset_ListingAfterClear());
        }

        /// <summary>
        /// Steps to the next tab that has items, in the order Book, Cons, Gear, Book, Cons, ending
        /// at Money. Example: Gear with no gear and no trade items but some consumables goes Gear,
        /// Book, then Cons, and stops there. With all three flags false it ends on Money.
        /// </summary>
        internal void ActiveTabRestore()
        {
            if (!DialogManager._current._currentDialog._dialogKey.Equals("#HB", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (_tab == ShopTab.Book && !_someTrad)
            {
                _tab = ShopTab.Cons;
            }

            if (_tab == ShopTab.Cons && !_someCons)
            {
                _tab = ShopTab.Gear;
            }

            if (_tab == ShopTab.Gear && !_someGear)
            {
                _tab = ShopTab.Book;
            }

            if (_tab == ShopTab.Book && !_someTrad)
            {
                _tab = ShopTab.Cons;
            }

            if (_tab == ShopTab.Cons && !_someCons)
            {
                _tab = ShopTab.Money;
            }

            ShopkeepManager._current._currentShopTab = _tab;
        }

        /// <summary>
        /// Acts only while a shop-style dialog is open with Skrit or an NPC whose name ends in
        /// "#HB". On other dialogs it restores Skrit's original shopkeep and returns. On the "#HB"
        /// dialog it installs this shopkeep once, restocks, and waits 1 second before accepting
        /// keys.
        /// </summary>
        internal void Update()
        {
            if (HB.CheckMainPlayer() && _dm.L()?._isDialogEnabled == true && _dm._currentDialogUIPrompt == DialogUIPrompt.Shop &&
                ((UnityEngine.Object)_dm._cachedNpc).name != null && CheckNPC(((UnityEngine.Object)_dm._cachedNpc).name))
            {
                if (_dm._currentDialog != _shopDialog)
                {
                    if (_dialogData_Skrit!._scriptableShopkeep != _skritGamble)
                    {
                        _dialogData_Skrit!._scriptableShopkeep = _skritGamble!;
                        ShopkeepManager._current._scriptShopkeep = _skritGamble;
                    }


                    if (!_dm._currentDialog._dialogKey.Equals("#HB", StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }
                }

                if (_dm._scriptableDialog!._scriptableShopkeep != _shopkeep)
                {
                    _dm._scriptableDialog!._scriptableShopkeep = _shopkeep;

                    ShopkeepManager._current._scriptShopkeep = _shopkeep;
                    Restock();

                    _inputcooldown = 1.0f;
                }


                // Counts down by frame time and stops at zero, so ShopControls runs once the
                // remaining time is used up.
                _inputcooldown -= Time.deltaTime;
                if (_inputcooldown < 0f)
                {
                    _inputcooldown = 0f;
                }

                if (!_dm._currentDialog._dialogKey.Equals("#HB", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                // Refills an empty listing while the pack has any items, for example after the
                // list has been cleared by something else.
                if (_someAny && ShopkeepManager._current._listDataEntries.Count == 0)
                {
                    Restock();
                }

                if (_inputcooldown <= 0f)
                {
                    ShopControls();
                }
            }
        }

        /// <summary>
        /// Uses GetKey, so a held key repeats every _inputdelay seconds. Several keys held in the
        /// same frame each take effect, in the order W, S, A, D.
        /// </summary>
        internal void ShopControls()
        {
            if (Input.GetKey(KeyCode.W))
            {
                PrevModShop();
                _inputcooldown = _inputdelay;
            }


            if (Input.GetKey(KeyCode.S))
            {
                NextModShop();
                _inputcooldown = _inputdelay;
            }


            if (Input.GetKey(KeyCode.A))
            {
                PrevPage();
                _inputcooldown = _inputdelay;
            }


            if (Input.GetKey(KeyCode.D))
            {
                NextPage();
                _inputcooldown = _inputdelay;
            }
        }

        internal static void TabChange()
        {
            // Reads the tab the game's shop manager has selected.
            TabChange(ShopkeepManager._current._currentShopTab);
        }

        /// <summary>
        /// Does nothing unless the "#HB" dialog is current. _current must be set by Awake before
        /// this runs.
        /// </summary>
        internal static void TabChange(ShopTab tab)
        {
            if (!_dm._currentDialog._dialogKey.Equals("#HB", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            _current!._tab = tab;
            _current.Restock();
        }

        internal string ShopText()
        {
            // Rich-text size tag with three lines: previous, current and next pack names.
            return
                $"<size=18>Previous: {ModShopPrev.ShopName}.\r\nCurrent: {ModShopNow.ShopName}.\r\nNext: {ModShopNext.ShopName}.</size>";
        }

        internal static bool CheckNPC(string name)
        {
            // Matches the Skrit NPC by exact name ignoring case, or any NPC whose name ends in
            // "#HB".
            return name.Equals("_npc_Skrit", StringComparison.OrdinalIgnoreCase) ||
                   name.EndsWith("#HB", StringComparison.OrdinalIgnoreCase);
        }
    }

    internal sealed class SpriteManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds to hold off priority jobs. Each new priority job resets it to 0.15, so fast
        /// additions delay the start.
        /// </summary>
        private static float _wait;

        internal static void AddJobPriority(ItemFolder item)
        {
            if (_jobsPriority.Contains(item))
            {
                return;
            }

            _jobsPriority.Enqueue(item);
            _wait = 0.15f;
        }

        internal static void ClearJobPriority()
        {
            _jobsPriority.Clear();
        }

        internal static void AddJobLazy(ItemFolder item)
        {
            if (_jobsLazy.Contains(item))
            {
                return;
            }

            _jobsLazy.Enqueue(item);
        }

        /// <summary>
        /// Runs one job per frame. Priority jobs go first and wait out _wait; lazy jobs run only
        /// when the priority queue is empty. A job whose IconSpriteRoutine returns false goes to
        /// the back of its queue to be tried again.
        /// </summary>
        private void Update()
        {
            if (_jobsPriority.Count > 0)
            {
                if (_wait > 0f)
                {
                    _wait -= Time.deltaTime;
                    return;
                }

                ItemFolder itemFolder = _jobsPriority.Dequeue();
                if (!itemFolder.IconSpriteRoutine())
                {
                    _jobsPriority.Enqueue(itemFolder);
                }

                return;
            }

            if (_jobsLazy.Count <= 0)
            {
                return;
            }

            ItemFolder itemFolder1 = _jobsLazy.Dequeue();
            if (!itemFolder1.IconSpriteRoutine())
            {
                _jobsLazy.Enqueue(itemFolder1);
            }
        }

        internal static SpriteManager? _current;

        private static readonly Queue<ItemFolder> _jobsPriority = new();

        private static readonly Queue<ItemFolder> _jobsLazy = new();
    }
}
