//---daBookMaster---
public class daBookMaster
{
	public BookList[] booklist = null;

    public void clear() { booklist = null; }

	/// <summary>
	/// Linear scan that returns the first list whose type matches, or null. booklist must already
	/// be assigned, since the loop reads its Length directly.
	/// </summary>
	public BookList GetBookList(BOOK_TYPE type)
	{
		for(int i=0; i<booklist.Length; i++){
			if(booklist[i].type == type){
				return booklist[i];
			}
		}
		return null;
	}

}

public class BookList
{
	public BOOK_TYPE type;
    public BookData[] list = null;
}

public class BookData
{
    public string title;
    public string desc;
    public int release_time;
    public int release_type;
    public int id;
    public int[] quest_list = null;
}
