using System.Collections.Generic;


/// <summary> Класс, содержащий имена макетов для страницы и текст.
///			Если текст не нужен, то без параметра выполнения,
///			или text = string.Empty.
///			Аналогично и с макетами картинок.</summary>
public class SGPageInfo
{
	/// <summary> Текст для страницы.</summary>
	public string text;

	/// <summary> Список системных имен для картинок на макетах.</summary>
	public List<string> imageNames;

	/// <summary> Конструктор по умолчанию. Инициализирует поля пустыми значениями.</summary>
	public SGPageInfo()
	{
		// Empty defaults let the parser append text and image names without null checks.
		text = string.Empty;
		imageNames = new List<string>();
	}

	/// <summary> Конструктор параметризированный.</summary>
	/// <param name="t">Текст для страницы.</param>
	/// <param name="img">Список настроенных макетов.</param>
	public SGPageInfo(string t, List<string> img)
	{
		this.text = t;
		// The given list is stored as is, so later changes by the caller show up on this page.
		this.imageNames = img;
	}
}//SGPageInfo
