/*
 * Builds the saves list, with a square thumbnail, date and name for each save, and pauses time
 * while the window is open. Reload runs on every enable, after a save is deleted and after a
 * manual save. Clicking a row closes the window, which unpauses, and then loads that save.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SavesWindow : MonoBehaviour
{
    public ListView List;
    public Button NewSaveButton;

    public void Show()
    {
        gameObject.SetActive(true);
        GetComponent<CloseableWindow>().AddToStack();

        if (TimeManager.instance != null)
            TimeManager.instance.Pause(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
        GetComponent<CloseableWindow>().RemoveFromStack();

        if (TimeManager.instance != null)
            TimeManager.instance.Pause(false);
    }

    private void Reload()
    {
        List.Clear();

        string[] saves = SaveLoadManager.GetSaves();

        foreach (string save in saves)
        {
            GameObject item = List.CreateItem();

            // The 2×2 size is only a starting size; LoadImage resizes the texture to the PNG
            // stored next to the save.
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(save + ".png"));

            // Crops the centered square on the shorter side: a 400×300 image gives size 300 and
            // corner (200,150)−(150,150) = (50,0).
            int size = texture.width < texture.height ? texture.width : texture.height;

            Vector2 center = new Vector2(texture.width / 2, texture.height / 2) - new Vector2(size / 2, size / 2);

            item.transform.FindChild("RawImage").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(center, new Vector2(size, size)), new Vector2(0, 0));
            item.transform.FindChild("RawImage").GetComponent<Image>().preserveAspect = true;
            item.transform.FindChild("Date").GetComponent<Text>().text = File.GetLastWriteTime(save).ToString();
            item.transform.FindChild("Name").GetComponent<Text>().text = Path.GetFileNameWithoutExtension(save);

            // A per-iteration copy, so each click handler keeps its own save path.
            string currentSave = save;

            // Autosaves get no delete button.
            item.transform.FindChild("Button").gameObject.SetActive(!SaveLoadManager.IsAutoSave(save));
            item.transform.FindChild("Button").GetComponent<Button>().onClick.AddListener(() =>
            {
                SaveLoadManager.RemoveSave(currentSave);
                Reload();
            });

            item.GetComponent<Button>().onClick.AddListener(() =>
            {
                Close();
                SaveLoadController.instance.Load(currentSave);
            });
        }

        // A new save is allowed only when at least one save exists and some quest has been
        // completed.
        NewSaveButton.interactable = saves.Length > 0 && !string.IsNullOrEmpty(QuestManager.LastCompleteQuest);
    }

    void OnEnable()
    {
        Reload();
    }

    public void SaveGame()
    {
        // Backs up the latest autosave as the manual save, then reloads so the new entry shows.
        SaveLoadManager.BackupLastAutoSave();
        Reload();
    }
}
