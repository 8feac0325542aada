-- 智能选仓设置（021 TacticsDAL）读取设置时按仓库的仓位组关联 t_StockPlaceGroup：未启用仓位管理的仓库属仓位组 0。
IF NOT EXISTS (SELECT 1 FROM t_StockPlaceGroup WHERE FSPGroupID = 0)
    INSERT INTO t_StockPlaceGroup (FSPGroupID, FDefaultSPID, FDeleted) VALUES (0, 0, 0)
GO
