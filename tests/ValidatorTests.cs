/*
 * Checks TMP_DigitValidator and TMP_PhoneNumberValidator by passing characters one at a time
 * through Validate, keeping the same text and caret between calls as an input field would.
 */
using TMPro;
using Xunit;

// The input validators, called as a TMP input field would, one typed character at a time.
public class ValidatorTests
{
    private static string Type(TMP_InputValidator validator, string keys, out int pos)
    {
        // Starts from empty text with the caret at 0; the final caret is returned through pos.
        string text = "";
        pos = 0;
        foreach (char ch in keys)
        {
            validator.Validate(ref text, ref pos, ch);
        }
        return text;
    }

    [Fact]
    public void DigitValidatorKeepsDigitsOnly()
    {
        Assert.Equal("1234", Type(new TMP_DigitValidator(), "1a2 3-4", out int pos));
        Assert.Equal(4, pos);
    }

    [Fact]
    public void PhoneNumberValidatorBuildsTheMaskAndRejectsNonDigits()
    {
        var validator = new TMP_PhoneNumberValidator();
        Assert.Equal("(555) 123-4567", Type(validator, "5x55 1234567", out int pos));
        Assert.Equal(14, pos);
        string text = "(555) 123-4567";
        // On a full number the typed digit is still returned, but the text is not changed; a
        // non-digit returns 0.
        Assert.Equal('8', validator.Validate(ref text, ref pos, '8'));
        Assert.Equal("(555) 123-4567", text);
        Assert.Equal((char)0, validator.Validate(ref text, ref pos, '#'));
        text = "(555";
        validator.Validate(ref text, ref pos, '1');
        // The caret left at 14 is reset: typing '1' after "(555" makes the mask add ") ", and the
        // caret ends at 7, the new length.
        Assert.Equal(("(555) 1", 7), (text, pos));
    }
}
