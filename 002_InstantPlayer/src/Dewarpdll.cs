namespace InstantPlayer
{
    /// <summary>
    /// Numeric values are fixed so codes compare equal to those returned by the dewarp engine;
    /// renumbering breaks result checks.
    /// </summary>
    public enum eErrorCode
    {
	    E_ERR_OK = 0,//ok        
	    E_ERR_OUTOFMEMORY = 1, //内存不足
	    E_ERR_NOBUFFER = 2, //内存缓冲区不可用
	    E_ERR_VTYPEINVALID = 3, //显示格式无效      
	    E_ERR_CPOSINVALID = 4, //校正位置无效

	    E_ERR_COLORINVALID = 5, //颜色模式无效
	    E_ERR_IBUFINVALID = 6, //输入缓冲区不可用
	    E_ERR_OBUFINVALID = 7, //输出缓冲区不可用
	    E_ERR_INDEXINVALID = 8, //无效的索引值
	    E_ERR_NOTINITALIZED = 9//对象没有初始化
	,
	    E_ERR_NOTPANOMORPH = 10//没有处理过
    }
    
    
    /// <summary>
    /// Members rely on implicit numbering 0, 1, 2, so inserting or reordering changes the mode
    /// values passed to the engine.
    /// </summary>
    public enum eViewType
    {
        E_VTYPE_PTZ // PTZ矫正
        ,
        E_VTYPE_QUAD // 360度展开
        ,
        E_VTYPE_PERI // 环视
    }
}
