/*
 * Button handler that shows the indices chosen in two TextMeshPro dropdowns, or an error text when
 * the placeholder dropdown has no selection.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;

    [SerializeField]
    private TMP_Dropdown dropdownWithoutPlaceholder;

    [SerializeField]
    private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick()
    {
        // Only the placeholder dropdown is checked; a value of -1 or less counts as nothing
        // chosen.
        if (dropdownWithPlaceholder.value > -1)
        {
            text.text = "Selected values:\n" +
                 dropdownWithoutPlaceholder.value.ToString() + " - " +
                 dropdownWithPlaceholder.value.ToString();
        }
        else
        {
            text.text = "Error: Please make a selection";
        }
    }
}
