/*
 * Shows a vertical list that scrolls without end by reusing count item instances, each named and
 * labelled with its number. When content passes either end, it is snapped back and one edge child
 * moves to the other end with its number shifted by one, so the numbers keep counting. Dragging
 * moves content directly, and OnGUI passes each child's parsed name to its PointDataProperty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InfiniteScroll : MonoBehaviour,IScrollHandler,IBeginDragHandler,IDragHandler
{
    private ScrollRect scrollRect;

    public RectTransform content;

    public GameObject itemPrefab;

	public int count = 10;

	float itemHight { get; set; }

	float contentHight { get; set; }


	float content_x;
	float content_y;

	float offset_x;
	float offset_y;

    void Start()
    {
		// 滚动内容
        scrollRect = GetComponent<ScrollRect>();

		// 初始化滚动面板尺寸
		InitContentSizeDelta();
		// 初始化滚动面板item
		InitContentItem();

		scrollRect.onValueChanged.AddListener(OnScrollValueChange);
	}

    private void OnGUI()
    {
        // A child name that fails to parse leaves index at 0.
        for (int i = 0; i < content.childCount; i++)
        {
		    int index;
			int.TryParse(content.GetChild(i).name,out index);
			
            content.GetChild(i).GetComponent<PointDataProperty>().ShowUpdateData(index);
        }
    }

#region InitContentItem
	
	/// <summary>
	/// 动态设置 content 的尺寸
	/// </summary>
	private void InitContentSizeDelta()
    {
        itemHight = itemPrefab.GetComponent<RectTransform>().rect.height;

        contentHight = count * itemHight;

        content.sizeDelta = new Vector2(content.rect.width, contentHight); //刷新Content的高度

        // 设置滚动视图在水平方向滑动 / 垂直方向
        scrollRect.horizontal = false;
        scrollRect.vertical = true;
        // 设置滚动的区域无边界
        scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
    }

	/// <summary>
	/// 初始化滚动内容item
	/// </summary>
	private void InitContentItem()
	{
        for (int i = 0; i < count; i++)
        {
            GameObject newItem = Object.Instantiate(itemPrefab, content);//创建一个新的GameObject克隆
            newItem.name =  i.ToString();

            newItem.GetComponentInChildren<Text>().text =  i.ToString();

            newItem.transform.localScale = Vector3.one;//把克隆体的比例设置为1
            // Items stack downward by itemHight, so item 3 sits at y = -3 × itemHight.
            newItem.transform.localPosition = new Vector3(0,-1 * i * itemHight,0);
        }
    }

	#endregion

	private void OnScrollValueChange(Vector2 value)
    {
		// 获取 content 的 localPosition 参数
		content_x = content.transform.localPosition.x;

        // Unrestricted movement leaves these checks as the only bound. With contentHight 1000 and
        // a screen height of 600, any y above 400 snaps back to 400 - itemHight.
        if (content.transform.localPosition.y > contentHight - Screen.height)
        {
			// 左移显示之后的索引


			// 固定当前 content 的位置坐标
			content_y = contentHight - Screen.height - itemHight;
            content.transform.localPosition = new Vector3(content_x, content_y, 0);

			#region ========== content 数据偏移 ==========
			// The last child holds the highest number, so the first child takes that number plus
			// one and moves to the end, which keeps the children in ascending order.
			int.TryParse(content.transform.GetChild(count-1).name,out int index);
			var firstItem = content.transform.GetChild(0);
			firstItem.name = (index + 1).ToString();
			firstItem.GetComponentInChildren<Text>().text = (index+1).ToString();
			firstItem.SetAsLastSibling();
			#endregion

			// The drag offset is reset against the snapped position, so a drag in progress
			// continues from there instead of jumping back.
			offset_y = Input.mousePosition.y - content_y;
        }

		// 右移显示之前的索引
        if (content.transform.localPosition.y < 0)
		{
			// 固定当前 content 的位置坐标
			content_y = itemHight;
			content.transform.localPosition = new Vector3(content_x, content_y, 0);
			
			#region ========== content 数据偏移 ==========
			int.TryParse(content.transform.GetChild(0).name,out int index);
			// The name keeps the sign, but the label flips it: a first child named 0 makes the
			// moved child's name -1 and its label 1.
			int index_flag = (index <= 0 ? -1 : 1);
			// 滚动偏移之后的数据信息显示
			var lastItem = content.transform.GetChild(count - 1);
			lastItem.name = (index - 1).ToString();
			lastItem.GetComponentInChildren<Text>().text = ((index_flag)*(index-1)).ToString();
			lastItem.SetAsFirstSibling();
			#endregion

			offset_y = Input.mousePosition.y - content_y;
        }
    }

	// 优化
    private void OnScrollView()
    {
        // 优化 抓取 content 的 x 参数
        content_x = content.transform.localPosition.x;

        // This handles the mouse wheel only. It tests the normalized position instead of local y,
        // and it moves a child without renumbering it.
        if (scrollRect.normalizedPosition.y <= 0)
        {
            // 获取 content 的 Y 轴的坐标值
            content_y = contentHight - Screen.height - itemHight;

            content.transform.localPosition = new Vector3(content_x, content_y, 0);//设置 content 的坐标位置
            content.transform.GetChild(0).SetAsLastSibling();//设置后面的Layout，改变其他节点的顺序
        }

        if (scrollRect.normalizedPosition.y >= 1)
        {
            content_y = itemHight;
            
			content.transform.localPosition = new Vector3(content_x, content_y, 0);//设置 content 的坐标位置
            content.transform.GetChild(count - 1).SetAsFirstSibling();//设置后面的Layout，改变其他节点的顺序
        }
	}

#region EventSystem

    //滚轮滚动方法
    public void  OnScroll(PointerEventData eventData)
    {
        OnScrollView();
    }

    //拖拽的方法
    public void OnBeginDrag(PointerEventData eventData)
    {
        Vector2 data = eventData.position;//开始拖拽时获取相对于左下角的坐标
        // These offsets record where the pointer grabbed the content, so OnDrag keeps that point
        // under the pointer.
        offset_x = data.x - content.transform.localPosition.x;
        offset_y = data.y - content.transform.localPosition.y;
    }

    //正在拖拽时的方法,不断的获取、改变坐标
    public void OnDrag(PointerEventData eventData)
    {
        // 获取 content 的 x 参数
        content_x = content.transform.localPosition.x;

        Vector2 pos = eventData.position;

        content.transform.localPosition = new Vector3(content_x, pos.y - offset_y);
    }
#endregion
}
