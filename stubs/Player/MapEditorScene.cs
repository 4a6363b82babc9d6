// Stand-in for the MapEditor scene file (Unity scenes are not available here): the MapEditor with EditorInput, block-type dropdown, toggles, signs and preview.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class MapEditorScene
    {
        public static void Build()
        {
            Kit.Camera();
            Kit.Obj<EventSystem>("EventSystem");
            RectTransform canvas = Kit.Canvas("EditorCanvas", null, true);

            MapEditor editor = Kit.Obj<MapEditor>("MapEditor");
            // Boards are made here, as in the Game scene (screen pixels 30..690 wide, 260..920 high).
            editor.m_BoardCreatePosition = Kit.Obj("BoardCreatePosition");
            editor.m_BoardCreatePosition.transform.position = new Vector3(0, -0.5f, 0);
            editor.m_PreviewCreator = Kit.Obj<PreviewCreator>("PreviewCreator");
            editor.m_PreviewCreator.m_PreviewBlockTextures = GlobalObjs.BlockTextures();

            // Tools along the top, above the board.
            RectTransform top = Kit.UI("Tools", canvas, 0, 500, 720, 260);
            editor.m_CurMapNameText = Kit.Text("CurMapNameText", top);
            editor.m_BlockTypeDropDown = Kit.UI<Dropdown>("BlockTypeDropDown", top);
            editor.m_BlockTypeDropDown.captionText = Kit.Text("Label", editor.m_BlockTypeDropDown.transform);
            editor.m_IsRedToggle = Kit.UI<Toggle>("IsRedToggle", top);
            editor.m_DetailLogToggle = Kit.UI<Toggle>("DetailLogToggle", top);
            editor.m_DetailLogToggle.onValueChanged.AddListener(editor.OnDetailLogToggle);
            Kit.Button("OnCreateMapBtn", top, editor.OnCreateMapBtn);
            Kit.Button("OnLoadMapBtn", top, editor.OnLoadMapBtn);
            Kit.Button("OnSaveMapBtn", top, editor.OnSaveMapBtn);
            Kit.Button("OnAddBlockBtn", top, editor.OnAddBlockBtn);
            Kit.Button("OnDeleteBlockBtn", top, editor.OnDeleteBlockBtn);
            Kit.Button("OnAutoBuildMap", top, editor.OnAutoBuildMap);

            // Signs, preview and the built board's move player along the bottom, below the board.
            RectTransform bottom = Kit.UI("Status", canvas, 0, -520, 720, 240);
            editor.m_DirtySign = Kit.Text("DirtySign", bottom, "Unsaved").gameObject;
            editor.m_CalculatingSign = Kit.Text("CalculatingSign", bottom, "Calculating...").gameObject;
            editor.m_CalculatingSign.SetActive(false);
            editor.m_PreviewImage = Kit.Image("PreviewImage", bottom);
            RectTransform play = Kit.UI("PlayMovePanel", bottom);
            editor.m_PlayMovePanel = play.gameObject;
            editor.m_PlayMovesIndexText = Kit.Text("PlayMovesIndexText", play);
            Kit.Button("StartPlayMapMoves", play, editor.StartPlayMapMoves);
            Kit.Button("StopPlayMapMoves", play, editor.StopPlayMapMoves);
            Kit.Button("PlayMapMoves_Last", play, editor.PlayMapMoves_Last);
            Kit.Button("PlayMapMoves_Next", play, editor.PlayMapMoves_Next);

            // The typed-input panel (names, commands): Return confirms, Escape cancels.
            EditorInput input = Kit.UI<EditorInput>("EditorInput", canvas);
            RectTransform panel = Kit.UI("InputPanel", input.transform, 0, 500, 720, 260);
            input.m_InputPanel = panel.gameObject;
            input.m_Tip = Kit.Text("Tip", panel);
            input.m_InputField = Kit.UI<InputField>("InputField", panel);
            input.m_InputField.onEndEdit.AddListener(text => input.OnEndInput());
            Kit.Button("OnOkBtn", panel, input.OnOkBtn);
            Kit.Button("OnCancelBtn", panel, input.OnCancelBtn);
        }
    }
}
