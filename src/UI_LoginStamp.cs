/*
 * Shows a grid of login-stamp rewards, one cell per day. Open gets the stamp data, either passed
 * in for the Login case or fetched from the server for Menu. LoadItems gathers the reward image
 * paths, and LoadResources loads them as textures keyed by path. CreateStampList then instantiates
 * one UI_LoginStampItem per entry, handing each cell that dictionary and its state. isLoading
 * blocks Close until the grid is built, and Close destroys the cells, fires the close callback and
 * releases the textures loaded for this owner.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using App.Network;

public class UI_LoginStamp : MonoBehaviour
{
    private const int LIST_CNT_X = 7;
    private const int LIST_CNT_Y = 4;

    private const float MARGIN_X = 78;
    private const float MARGIN_Y = -90;

    [SerializeField]
    private GameObject m_StampList;
    [SerializeField]
    private UILabel m_DescriptionLbl;

    /// <summary>
    /// Invoked once by Close and then cleared, so a second Close does not repeat it.
    /// </summary>
    private Action m_OnClose;

    [SerializeField]
    private LoginStampModel.Param m_LoginStamp;

    private Dictionary<string, UnityEngine.Texture2D> m_AssetDictionary = new Dictionary<string, UnityEngine.Texture2D>();

    /// <summary>
    /// Set for the whole request, load and build sequence. Close returns early while it is true, so
    /// error paths must clear it before closing.
    /// </summary>
    private bool isLoading = false;

    private List<UI_LoginStampItem> listItems = new List<UI_LoginStampItem>();

    public enum Type
	{
		Login,
		Menu,
	}
	
	Type openType = Type.Menu;

    public void Open(LoginStampModel.Param loginStamp, Type oType, Action onClose)
    {
        openType = oType;

        m_OnClose = onClose;

        isLoading = true;

        // In the Login path the caller's data is used as given and this method does not activate
        // the GameObject.
        if (openType == Type.Login) {
            LoadItems(loginStamp, (Dictionary<string, Texture2D> loadAssets) => {
                m_AssetDictionary = loadAssets;
                CreateStampList(loginStamp, m_AssetDictionary);
            });
        } else if (openType == Type.Menu) {
            // The string.Empty argument is passed straight to the request call.
            Singleton<NetworkManager>.I.Request<LoginStampModel>(LoginStampModel.URL, (LoginStampModel ret) => {
                Debug.Log("request: " + LoginStampModel.URL + ": " + ret.Error);

                var result = ret.Error;
                if (result != Error.Success) {

                } else {
                    LoadItems(ret.result, (Dictionary<string, Texture2D> loadAssets) => {
                        m_AssetDictionary = loadAssets;
                        CreateStampList(ret.result, m_AssetDictionary);
                        gameObject.SetActive(true);
                    });
                    return;
                }

                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, 
                    (Dialog.Result sel)=>
                    {
                        if( Dialog.Result.Yes == sel ) {
                            // Yes retries the whole Open with m_LoginStamp, keeping the original
                            // open type and close callback.
                            Open(m_LoginStamp, openType, onClose);
                        } else {
                            // isLoading is cleared first, because Close ignores calls while
                            // loading.
                            isLoading = false;
                            Close();
                        }
                    }
                );
            }, string.Empty);
        }
    }


    private void LoadItems(LoginStampModel.Param param, Action<Dictionary<string, Texture2D>> callback)
    {
        var paths = new List<string>();
        // Only Item, Card, Building and Weapon rewards need a loaded texture. Gold, Crystal, Soul
        // and other types leave the path empty and draw built-in sprites instead. Null entries are
        // skipped.
        foreach (var stamp in param.loginStampList) {
            var path = string.Empty;
            if (stamp == null) { continue; }
            switch (stamp.BonusType) {
                case LoginStampModel.LoginStampInfo.TypeIndex.Item:
                    path = ItemModel.GetImagePath(stamp.iId);
                    break;
                case LoginStampModel.LoginStampInfo.TypeIndex.Card:
                    path = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, stamp.cId);
                    break;
                case LoginStampModel.LoginStampInfo.TypeIndex.Building:
                    path = BuildingModel.BuildingInfo.GetImagePath(stamp.buildingModelId);
                    break;
                case LoginStampModel.LoginStampInfo.TypeIndex.Weapon:
                    path = WeaponModel.GetImagePath(stamp.wId);
                    break;
            }
            // Paths are de-duplicated because LoadResources adds each one to a Dictionary with
            // Add, which throws on a repeated key.
            if (!string.IsNullOrEmpty(path) && !paths.Contains(path)) {
                paths.Add(path);
            }
        }
        LoadResources(paths, callback);
    }

    private void CreateStampList(LoginStampModel.Param loginStamp, Dictionary<string, UnityEngine.Texture2D> assetDictionary)
    {
        if (loginStamp == null) {
            Debug.LogError("login stamp error! no data received.");
            isLoading = false;
            return;
        }

        m_LoginStamp = loginStamp;

        var offset = new Vector3(-240, 125, 0);
        // The row count is the stamp count divided by 7, rounded up. For 30 stamps, 30 / 7 is 4
        // with remainder 2, so there are 5 rows and the last row has 30 - 28 = 2 cells.
        var isAmari0 = m_LoginStamp.loginStampList.Count % LIST_CNT_X == 0;
        var x = m_LoginStamp.loginStampList.Count / LIST_CNT_X;
        int y;

        if (isAmari0) {
            y = 0;
        } else {
            y = 1;
        }

        for (int lines = x + y, j = 0; j < lines; ++j) {
            var amari = m_LoginStamp.loginStampList.Count - LIST_CNT_X * j;

            for (int k = 0; k < Mathf.Min(amari, LIST_CNT_X); ++k) {
                // The last cell of every row, including a short final row, counts as the right
                // edge.
                var isRightEdge = (k == Mathf.Min(amari, LIST_CNT_X) - 1);
                var listNo = j * LIST_CNT_X + k;
                var stampInfo = m_LoginStamp.loginStampList[listNo];

                GameObject ui_LoginStampItem = Instantiate(Resources.Load("UI/Prefabs/UI_LoginStampItem")) as GameObject;
                ui_LoginStampItem.transform.parent = m_StampList.transform;

                // Cells step 78 right per column and 90 down per row from (-240, 125). The edge
                // cell is also scaled 1.3 and nudged 7 right. For example, k=6 and j=1 gives (235,
                // 35).
                if (isRightEdge) {
                    ui_LoginStampItem.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
                    ui_LoginStampItem.transform.localPosition = new Vector3(offset.x + MARGIN_X * k + 7, offset.y + MARGIN_Y * j, 0);
                } else {
                    ui_LoginStampItem.transform.localScale = Vector3.one;
                    ui_LoginStampItem.transform.localPosition = new Vector3(offset.x + MARGIN_X * k, offset.y + MARGIN_Y * j, 0);
                }

                var type = UI_LoginStampItem.Type.None;
                // Days before totalStampCount show as already stamped. The day equal to it
                // animates as Now only when opened at login and shows as stamped from the menu.
                // Later days stay None.
                if (stampInfo.number < m_LoginStamp.totalStampCount) {
                    type = UI_LoginStampItem.Type.Already;
                } else if (stampInfo.number == m_LoginStamp.totalStampCount) {
                    if (openType == Type.Login) {
                        type = UI_LoginStampItem.Type.Now;
                    } else {
                        type = UI_LoginStampItem.Type.Already;
                    }
                }
                
                var item = ui_LoginStampItem.GetComponent<UI_LoginStampItem>();
                item.Open(stampInfo, type, assetDictionary, isRightEdge, () => {
                });
                listItems.Add(item);
            }
        }

        isLoading = false;
    }

    private void DestroyStampList()
    {
        // Only cells recorded in listItems are destroyed, so every instantiated cell must be added
        // there.
        foreach (var item in listItems) {
            Destroy(item.gameObject);
        }
        listItems.Clear();
    }

    public void Close()
    {
        if (isLoading) return;

        DestroyStampList();

        gameObject.SetActive(false);

        if (m_OnClose != null)
        {
            m_OnClose();
            m_OnClose = null;
        }

        // Releases the resources requested with this component as owner in LoadResources.
        Singleton<ResourceManager>.I.Unload(this);
    }

    void OnButton(GameObject buttonObj)
    {
        string objName = buttonObj.name;

        // Buttons are told apart by GameObject name, so renaming the close button in the prefab
        // breaks this match.
        switch (objName)
        {
            case "Button Close": Close(); break;
        }
    }

    void LoadResources(List<string> paths, Action<Dictionary<string, Texture2D>> onComplete)
    {
        Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (AssetsModel assets)=>
        {
            // On a load error, Yes retries with the same paths and No leaves for the fatal scene.
            // onComplete is not called in either branch.
            if (assets.Error != Error.Success) {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, 
                    (Dialog.Result sel)=>
                    {
                        if( Dialog.Result.Yes == sel ) {
                            LoadResources(paths, onComplete);
                        } else {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    }
                );
                return;
            }

            var dict = new Dictionary<string, Texture2D>();
            foreach (var path in paths) {
                // Every requested path is looked up in the results, so each one must have been
                // returned.
                dict.Add(path, assets.results[path].asset as UnityEngine.Texture2D);
            }

            onComplete(dict);
        }, isPath:true, unloadResoucesFlag:false, isCommonAssets:true );
    }
}
