/*
 * Shows stored promotions as notifications and schedules the next one that is not yet active.
 * PresentPromotions reads the promotions file, keeps those the visibility filter accepts for the
 * current version, edition and premium state, shows each one and marks it presented, then writes
 * the presented flags back to the file. Last, it arms a one-shot timer for the earliest
 * unpresented promotion whose start is still ahead, and when that timer fires the whole pass runs
 * again. Passes are started by the downloader's event and by this timer.
 */
using System;
using System.Linq;
using System.Timers;
using System.Collections.Generic;
using AutoUpdate.Notifications;
using MiraLor.Promotions;
using MiraLor.AppMode;
using MiraLor.MSConnect;

using MSAppExtensions = MiraLor.Utils;
using MiraLor;
using QuareFen.Logging;

namespace AutoUpdate.Promotions
{
    class PromotionsPresenter
    {
        static readonly string TAG = nameof(PromotionsPresenter);

        private PromotionNotificationFactory _notificationFactory;
        private Timer _presenterTimer;
        private PromotionsXmlSerializer _promotionsSerializer;

        public PromotionsPresenter(PromotionNotificationFactory notificationFactory,
            PromotionsXmlSerializer promotionsSerializer)
        {
            _notificationFactory = notificationFactory ?? throw new System.ArgumentNullException(nameof(notificationFactory));
            _promotionsSerializer = promotionsSerializer ?? throw new System.ArgumentNullException(nameof(promotionsSerializer));
        }

        internal void PresentPromotions()
        {
            // Cancels any pending scheduled pass, because this pass schedules a new one when
            // needed.
            StopTimer();

            var promotions = GetPromotions();

            var appMode = MSConnect.Instance.ApplicationMode;
            var filter = new ToastPromotionVisibilityFilter();
            var currentVersion = MSAppExtensions.ApplicationUtils.GetCurrentApplicationVersion();

            var promotionsForDisplay = promotions.Where(promo => filter.Filter(promo, currentVersion, appMode.OneOffEdition, appMode.IsPremium)).ToList();
            DisplayPromotions(promotionsForDisplay);

            // Check if there are any updates. If so update even the not visible ones.
            if (promotionsForDisplay.Count > 0)
            {
                // The check counts promotions selected for display, not ones shown without error;
                // the full list is passed so every in-memory flag reaches the file.
                SerializePresentedPromotions(promotions);
            }

            var promotionsForLaterDisplay = promotions.Where(promo => IsPromotionForLaterDisplay(promo)).ToList();
            StartTimerForLaterDisplay(promotionsForLaterDisplay);
        }

        private void DisplayPromotions(IEnumerable<Promotion> promotions)
        {
            // A promotion is marked presented only after Show returns; if creating or showing it
            // throws, it stays unpresented, the error is logged, and the loop continues.
            if (promotions != null && promotions.Any())
            {
                foreach (var promotion in promotions)
                {
                    try
                    {
                        var notification = _notificationFactory.CreateNotification(promotion);
                        notification.Show();
                        promotion.IsPresented = true;
                    }
                    catch (Exception e)
                    {
                        Log.WriteRelease(TAG, "Failed to display promotion with id {0}.", promotion.Id);
                        Log.WriteRelease(TAG, e.ToString());
                    }
                }
            }
        }

        private void StartTimerForLaterDisplay(IEnumerable<Promotion> promotionsForLaterDisplay)
        {
            // Only the earliest start is scheduled; later ones are scheduled by the pass that this
            // timer triggers.
            var nextPromotion = promotionsForLaterDisplay?.OrderBy(promo => promo.ActiveFromUtc).FirstOrDefault();

            if (nextPromotion != null)
            {
                var nowLocal = DateTime.Now;
                // Convert the promotion date to local time in order to determine the interval offset
                var elementActiveFromLocal = nextPromotion.ActiveFromUtc.ToLocalTime();

                // Only a start time still ahead gets a timer: a zero interval is rejected by
                // StartTimer.
                if (elementActiveFromLocal > nowLocal)
                {
                    // Example: a promotion active from 14:30 local time, with the time now 14:00,
                    // gives 1,800,000 ms.
                    double presentTimeIntervalMs = (elementActiveFromLocal - nowLocal).TotalMilliseconds;
                    StartTimer(presentTimeIntervalMs);
                }
            }
        }

        /// <summary>
        /// A missing promotions directory or a read error gives an empty list, so the pass shows
        /// nothing and schedules nothing.
        /// </summary>
        private IEnumerable<Promotion> GetPromotions()
        {
            IEnumerable<Promotion> promotions = Enumerable.Empty<Promotion>();

            try
            {
                if (System.IO.Directory.Exists(PathConstants.PromotionsDirectory))
                {
                    promotions = _promotionsSerializer.Read();
                }
            }
            catch (Exception e)
            {
                Log.WriteRelease(TAG, "Failed getting the promotions.");
                Log.WriteRelease(TAG, e.ToString());
            }

            return promotions;
        }

        /// <summary>
        /// Changes only IsPresented in the stored file, matching entries by Id; stored entries with
        /// no in-memory match keep their flag. Duplicate Ids make ToDictionary throw, and that
        /// error is caught and logged.
        /// </summary>
        private void SerializePresentedPromotions(IEnumerable<Promotion> presentedPromotions)
        {
            try
            {
                // Serialize the presented property
                _promotionsSerializer.Modify((promotions) =>
                {
                    if (promotions != null)
                    {
                        var presentedPromotionsDictionary = presentedPromotions.ToDictionary(promo => promo.Id, promo => promo);

                        foreach (var item in promotions)
                        {
                            Promotion presentedPromo;
                            if (presentedPromotionsDictionary.TryGetValue(item.Id, out presentedPromo))
                            {
                                item.IsPresented = presentedPromo.IsPresented;
                            }
                        }
                    }
                });
            }
            catch (Exception e)
            {
                Log.WriteRelease(TAG, "Failed serializing presented promotions.");
                Log.WriteRelease(TAG, e.ToString());
            }
        }

        /// <summary>
        /// True for unpresented promotions whose start, converted from UTC to local time, is still
        /// ahead.
        /// </summary>
        private bool IsPromotionForLaterDisplay(Promotion promotion)
        {
            var currentTime = DateTime.Now;

            if (!promotion.IsPresented)
            {
                return currentTime < promotion.ActiveFromUtc.ToLocalTime();
            }
            else
            {
                return false;
            }
        }

        private void StartTimer(double presentTimeIntervalMs)
        {
            if (presentTimeIntervalMs <= 0)
            {
                throw new ArgumentException($"{nameof(presentTimeIntervalMs)} must be greater than 0");
            }

            // The old timer is disposed, so at most one scheduled pass exists.
            _presenterTimer?.Dispose();

            // AutoReset false makes the timer fire once.
            _presenterTimer = new Timer(presentTimeIntervalMs)
            {
                AutoReset = false
            };
            _presenterTimer.Elapsed += _presenterTimer_Elapsed;
            _presenterTimer.Start();
        }

        private void StopTimer()
        {
            _presenterTimer?.Dispose();
        }

        private void _presenterTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            PresentPromotions();
        }
    }
}
