/*
 * Shows one tutorial page. InitializeWithDatas stores its data and sets the image and the
 * localized description, and OnEnable then places and fills the optional labels over the image.
 * Language changes rewrite the description and label texts without moving them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PZ_TutorialController : MonoBehaviour
{
    [Header("Image")]
    [SerializeField] private Image image = null;

    [Header("Labels")]
    [SerializeField] private Text descriptionLabel = null;

    [SerializeField] private Text[] imageLabels = null;
    private string _gamePathPrefix;

    private int _id;
    private Sprite _sprite;
    private Color32 _textColor;
    private List<PZ_TutorialImageText> _tutorialImageText;


    void Awake()
    {
        Quavebex.Localization.OnChangeLang += UpdateTexts;
    }

    void OnDestroy()
    {
        Quavebex.Localization.OnChangeLang -= UpdateTexts;
    }

    void OnEnable()
    {
        // Labels are set up only here, so for them to appear InitializeWithDatas must run before
        // the object is enabled; initializing a page that is already active leaves the labels as
        // they were.
        if (this.gameObject.activeSelf)
            SetTutorialImage(_gamePathPrefix, _id, _sprite, _textColor, _tutorialImageText);
    }

    public void InitializeWithDatas(string gamePathPrefix, int id, Sprite sprite, Color32 textColor, List<PZ_TutorialImageText> tutorialImageText)
    {
        _gamePathPrefix = gamePathPrefix;

        _id = id;
        _sprite = sprite;
        _textColor = textColor;
        _tutorialImageText = tutorialImageText;

        this.image.sprite = sprite;
        // Keys join the lowercased prefix and the id: prefix Game and id 2 give
        // game.tutorialDescription2.
        this.descriptionLabel.text = Quavebex.Localization.GetText(gamePathPrefix.ToLower() + ".tutorialDescription" + id).ToUpper();
        this.descriptionLabel.color = textColor;
    }

    private void SetTutorialImage(string gamePathPrefix, int id, Sprite sprite, Color32 textColor, List<PZ_TutorialImageText> tutorialImageText)
    {
        if (tutorialImageText != null)
        {
            Text label;
            RectTransform labelRectTransform;
            foreach (PZ_TutorialImageText imageText in tutorialImageText)
            {
                // id is a 1-based index into imageLabels; 0 or less skips the entry, and an id
                // past the array length throws IndexOutOfRangeException.
                if (imageText.id > 0)
                {
                    label = this.imageLabels[imageText.id - 1];
                    label.gameObject.SetActive(true);

                    // E.g. label 1 on page 2 with prefix Game reads the key
                    // game.tutorialDescription2.imageText1.
                    label.text = Quavebex.Localization.GetText(gamePathPrefix.ToLower() + ".tutorialDescription" + id + ".imageText" + imageText.id).ToUpper();
                    label.color = imageText.color;

                    labelRectTransform = label.GetComponent<RectTransform>();

                    label.transform.localPosition = Vector3.zero;
                    label.transform.localScale = Vector3.one;

                    labelRectTransform.anchorMin = imageText.anchorMin;
                    labelRectTransform.anchorMax = imageText.anchorMax;
                    // Zero offsets make the label fill exactly the anchor box given by the entry.
                    labelRectTransform.offsetMin = Vector2.zero;
                    labelRectTransform.offsetMax = Vector2.zero;
                }
            }
        }
    }

    private void UpdateTexts()
    {
        this.descriptionLabel.text = Quavebex.Localization.GetText(_gamePathPrefix.ToLower() + ".tutorialDescription" + _id).ToUpper();

        if (_tutorialImageText != null)
        {
            foreach (PZ_TutorialImageText imageText in _tutorialImageText)
            {
                if (imageText.id > 0)
                {
                    Text label = this.imageLabels[imageText.id - 1];
                    // Only the text is refreshed; position and colour stay as OnEnable set them.
                    label.text = Quavebex.Localization.GetText(_gamePathPrefix.ToLower() + ".tutorialDescription" + _id + ".imageText" + imageText.id).ToUpper();
                }
            }
        }
    }
}
